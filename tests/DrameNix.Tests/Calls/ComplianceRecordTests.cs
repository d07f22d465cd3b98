/*
 * Tests the ShoutDown and Intercom compliance services, each turning a request into activity
 * records for a listener. A request holds a before and after SocketObject snapshot, a from and to
 * state, and a reason. Each test calls LogOn on a new service, then feeds it requests in order and
 * checks what the Listener collected. Every dependency is an Inline proxy, so queued work runs
 * before Process returns. The method names called on any proxy go into one static list shared by
 * the whole class.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using C9CallTypes.Intercom.Compliance;
using C9CallTypes.ShoutDown.Compliance;
using C9Logging.Contracts;
using C9StateMachine;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Compliance;
using DrameNix.Common.Concurrency;
using MineTra.Contracts.Gateway.Models;
using System.Linq;
using Xunit;

namespace DrameNix.Tests.Calls
{
    public class ComplianceRecordTests
    {
        /// <summary>Runs queued work at once, hands out itself as the queue and counts the calls by name.</summary>
        public class Inline : DispatchProxy
        {
            /// <summary>
            /// Static, so every proxy of every test adds to the same list; nothing clears it
            /// between tests, so it holds names from all earlier calls in the process.
            /// </summary>
            public static readonly List<string> Calls = new List<string>();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                Calls.Add(method.Name);
                // Running the queued Action at once is why a record is already in the Listener
                // when service.Process returns, with no waiting in the tests.
                if (method.Name == "Enqueue") ((Action)args[0])();
                // A queue factory built by Make hands out another Inline proxy as its queue, so
                // work queued through it also runs at once.
                if (method.Name == "GetOrCreate") return DispatchProxy.Create<IConcurrentActionPriorityQueue, Inline>();
                // Value-typed results get their default (false, 0, the first enum value); void and
                // reference-typed results get null, so an unmatched getter of a class type yields
                // null.
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        private class Listener : ICallComplianceListener
        {
            /// <summary>
            /// Records are kept in arrival order, so Records[1] is the second record the services
            /// emitted.
            /// </summary>
            public readonly List<object> Records = new List<object>();
            public void OnActivityRecordCreated<TRequest, TState>(IComplianceActivityRecord<TRequest, TState> record)
                where TRequest : IComplianceRequest<TState> => Records.Add(record);
        }

        /// <summary>
        /// DispatchProxy.Create requires T to be an interface.
        /// </summary>
        private static T Make<T>() => DispatchProxy.Create<T, Inline>();

        /// <summary>
        /// Builds a snapshot of line SD1: my session alone, or with farEndTalks a second session
        /// (s2, uid 2) whose mic is on.
        /// </summary>
        private static SocketObject So(string myMic, bool farEndTalks = false) => new SocketObject
        {
            SoName = "SD1",
            Sessions = farEndTalks
                ? new[] { Me(myMic), new Session { Id = "s2", Uname = "far", Unamef = "far", Uid = 2, Mic = "on", Ch = "active", Fname = "Other" } }
                : new[] { Me(myMic) }
        };

        private static Session Me(string mic) => new Session { Id = "s1", Uname = "me", Unamef = "me", Uid = 1, Mic = mic, Ch = "active", Fname = "Firm", Dev = "lhs" };

        /// <summary>
        /// Every request uses the same line SD1 and fixed ids, so two requests made here belong to
        /// the same line and can reach the same call.
        /// </summary>
        private static ShoutDownComplianceRequest Request(SocketObject before, SocketObject after, ShoutDownState from, ShoutDownState to,
            Listener listener, ComplianceRequestReason reason = ComplianceRequestReason.SocketObjectReceived) =>
            new ShoutDownComplianceRequest("SD1", "10", "11", "us", "1.0", false, true, "me", "Shout", before, after, from, to, reason,
                Make<IGatewayService>(), Make<ILogService>(), Make<IRefreshLoginService>(), listener);

        [Fact]
        public void AShoutOpensACallRecordOnBusyAndEndsItWithAStopWhenTheLineGoesIdle()
        {
            var service = new ShoutDownComplianceService(Make<IConcurrentActionQueueFactory>());
            var listener = new Listener();
            service.LogOn();

            // Going from Active to IBusy with my mic switched from off to on is the case that
            // opens a call and emits its start record.
            service.Process(Request(So("off"), So("on"), ShoutDownState.Active, ShoutDownState.IBusy, listener));
            var start = Assert.IsType<ShoutDownComplianceActivityRecord>(Assert.Single(listener.Records));
            Assert.Equal("1", start.CrEvent);
            Assert.Contains("startAction=Initiated", start.ToArString());
            Assert.Contains("SetUiCallId", Inline.Calls);

            // The reverse step (mic on to off, IBusy back to Active) adds a stop record that
            // refers to the same parent call record, which is now ended.
            service.Process(Request(So("on"), So("off"), ShoutDownState.IBusy, ShoutDownState.Active, listener));
            Assert.Equal(2, listener.Records.Count);
            var stop = (ShoutDownComplianceActivityRecord)listener.Records[1];
            Assert.True(stop.ParentCallRecord.IsEnded);
            Assert.Same(start.ParentCallRecord, stop.ParentCallRecord);
        }

        [Fact]
        public void AnIdleLineOrAnUnsubscribeOpensNoCall()
        {
            var service = new ShoutDownComplianceService(Make<IConcurrentActionQueueFactory>());
            var listener = new Listener();
            service.LogOn();

            service.Process(Request(So("off"), So("off"), ShoutDownState.Active, ShoutDownState.Active, listener));
            // A busy transition that would open a call in the test above emits nothing when its
            // reason is Unsubscribe.
            service.Process(Request(So("off"), So("on"), ShoutDownState.Active, ShoutDownState.IBusy, listener, ComplianceRequestReason.Unsubscribe));

            Assert.Empty(listener.Records);
        }

        [Fact]
        public void ARequestWithNoSocketObjectIsDroppedByItsSanityCheck()
        {
            var service = new ShoutDownComplianceService(Make<IConcurrentActionQueueFactory>());
            var listener = new Listener();
            service.LogOn();

            // Only the after snapshot is null; the request still emits no record.
            service.Process(Request(So("off"), null, ShoutDownState.Active, ShoutDownState.IBusy, listener));

            Assert.Empty(listener.Records);
        }

        [Fact]
        public void AFarEndMuteEndsTheCallRecordAndAnEndedOrEmptyRecordComesFirst()
        {
            var listener = new Listener();
            var busy = Request(So("off"), So("on"), ShoutDownState.Active, ShoutDownState.IBusy, listener);
            var call = new ShoutDownComplianceCall("u1", busy);
            // Before the call has processed any request, ShouldForceTerminate answers
            // NoCallRecord.
            Assert.Equal(ComplianceForceTerminationReason.NoCallRecord, call.ShouldForceTerminate(busy));

            call.Process(busy, null);
            // The after snapshot adds the far end's session; together with the mute reason this
            // makes ShouldForceTerminate answer with that same reason.
            var muted = Request(So("on"), So("on", true), ShoutDownState.IBusy, ShoutDownState.IBusy, listener,
                ComplianceRequestReason.FarEndOtherUUserMutedSpeakerButton);
            Assert.Equal(ComplianceForceTerminationReason.FarEndOtherUUserMutedSpeakerButton, call.ShouldForceTerminate(muted));

            call.Process(Request(So("on"), So("off"), ShoutDownState.IBusy, ShoutDownState.Active, listener), null);
            // Once the idle transition has ended the call, the same mute request answers
            // AlreadyEnd instead.
            Assert.Equal(ComplianceForceTerminationReason.AlreadyEnd, call.ShouldForceTerminate(muted));
        }
            /// <summary>
            /// Snapshot of line ICM1 in which both sessions have the mic on; only my session's Dev
            /// value changes from test to test.
            /// </summary>
            private static SocketObject Icm(string dev) => new SocketObject
        {
            SoName = "ICM1",
            Sessions = new[] { new Session { Id = "s1", Uname = "me", Unamef = "me", Uid = 1, Mic = "on", Ch = "active", Dev = dev },
                new Session { Id = "s2", Uname = "far", Unamef = "far", Uid = 2, Mic = "on", Ch = "active" } }
        };

        private static IntercomComplianceRequest Intercom(SocketObject before, SocketObject after, IntercomState from, IntercomState to, Listener listener) =>
            new IntercomComplianceRequest("ICM1", "20", "21", "us", "1.0", false, true, "me", "Icm", before, after, from, to,
                ComplianceRequestReason.SocketObjectReceived, Make<IGatewayService>(), Make<ILogService>(), Make<IRefreshLoginService>(), listener, Make<IAudioDeviceManager>());

        [Fact]
        public void AnIntercomDeviceChangeWhileBusyStopsTheRecordAsToggleDevice()
        {
            var service = new IntercomComplianceService();
            var listener = new Listener();
            service.LogOn();

            service.Process(Intercom(Icm("lhs"), Icm("lhs"), IntercomState.Idle, IntercomState.AllBusy, listener));
            // The start records are counted here so the next step can skip them and check only
            // what the device change added.
            var first = listener.Records.Cast<IComplianceActivityRecord<IntercomComplianceRequest, IntercomState>>().ToList();
            Assert.NotEmpty(first);

            // The state stays AllBusy and only my Dev changes from "lhs" to "rhs"; this alone must
            // give exactly one new record.
            service.Process(Intercom(Icm("lhs"), Icm("rhs"), IntercomState.AllBusy, IntercomState.AllBusy, listener));
            var stop = Assert.Single(listener.Records.Cast<IComplianceActivityRecord<IntercomComplianceRequest, IntercomState>>().Skip(first.Count));
            Assert.Equal(("stop", "toggleDevice"), (stop.Cr, stop.CrEvent));
            Assert.True(stop.ParentCallRecord.IsEnded);
        }
    }
}
