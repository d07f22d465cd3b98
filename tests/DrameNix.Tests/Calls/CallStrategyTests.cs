/*
 * Drives the intercom, SIP dynamic intercom, SIP intercom request, ring-down and shout-down
 * connection strategies against a real ConnectionStore. Each test checks what Execute asks to
 * connect or release and what is left in the store. Dependencies are Answers proxies filled from
 * name and value pairs, so a test sets only the members a strategy reads. Several requests often
 * go through one strategy and store, so later results depend on the connections earlier ones left
 * behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using C9CallTypes.Intercom.Connection;
using C9CallTypes.RingDown.Connection;
using C9CallTypes.RingDown.Contracts;
using C9CallTypes.ShoutDown.Connection;
using C9CallTypes.ShoutDown.Contracts;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Connection;
using C9Logging.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;
using MineTra.Contracts;
using Xunit;

namespace DrameNix.Tests.Calls
{
    public class CallStrategyTests
    {
        /// <summary>Answers by member name from a table; any other value-typed member gets its default.</summary>
        public class Answers : DispatchProxy
        {
            /// <summary>
            /// Keys are method names, with getters written get_X.
            /// </summary>
            public Dictionary<string, object> Values = new Dictionary<string, object>();

            /// <summary>
            /// Lookup is by name only, so arguments are ignored and overloads share one answer. An
            /// unlisted value-typed return gets its default through Activator (false for bool, the
            /// zero member of an enum), and void or reference returns get null.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) =>
                Values.TryGetValue(method.Name, out var v) ? v
                : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }

        private static T Make<T>(params (string, object)[] values)
        {
            var proxy = DispatchProxy.Create<T, Answers>();
            // The cast works because the generated proxy derives from Answers.
            foreach (var (name, value) in values) ((Answers)(object)proxy).Values[name] = value;
            return proxy;
        }

        /// <summary>
        /// GetTargetDevice returns the given device for any arguments, and PreSelectedDevice
        /// reports None.
        /// </summary>
        private static IAudioDeviceManager Devices(AudioDeviceTarget device) =>
            Make<IAudioDeviceManager>(("GetTargetDevice", device), ("get_PreSelectedDevice", AudioDeviceTarget.None));

        /// <summary>
        /// One static button with ref "icm1" is shared by every intercom test; each test builds its
        /// own store, so open connections do not carry over.
        /// </summary>
        private static readonly IIntercomViewModel Button = Make<IIntercomViewModel>(("get_C9RefNum", "icm1"), ("get_CallType", CallType.Intercom));

        private static IntercomConnectionStrategy Intercom(IConnectionStore store, AudioDeviceTarget device) =>
            new IntercomConnectionStrategy(store, Devices(device), Make<IUserPreferenceCacheService>(), Make<ILogService>());

        /// <summary>
        /// The optional device goes into the request as given; null leaves the choice to the
        /// strategy.
        /// </summary>
        private static IntercomConnectionResult Press(IntercomConnectionStrategy strategy, IntercomInvokeMode mode, AudioDeviceTarget? device = null) =>
            strategy.Execute(new IntercomConnectionRequest(InvokeSource.Hardware, Button, mode, device));

        [Fact]
        public void AnIntercomPressOpensTheChannelOnTheIntercomDeviceAndASecondPressReleasesIt()
        {
            var store = new ConnectionStore();
            var strategy = Intercom(store, AudioDeviceTarget.LeftHandset);

            // ReceiveOnly opens in ChannelOnly mode on the device manager's target device,
            // LeftHandset, and the store then holds it under "icm1".
            var opened = Press(strategy, IntercomInvokeMode.ReceiveOnly);
            Assert.Equal(ConnectionResultOutcome.Success, opened.Outcome);
            Assert.Equal(AudioDeviceTarget.LeftHandset, opened.ToConnect.Device);
            Assert.Equal(IntercomMode.ChannelOnly, opened.ToConnect.InvokeMode);
            Assert.Same(opened.ToConnect, store.Match("icm1"));

            // The same press again, on an open channel, releases it and connects nothing.
            var released = Press(strategy, IntercomInvokeMode.ReceiveOnly);
            Assert.Null(released.ToConnect);
            Assert.Same(opened.ToConnect, released.ToRelease.Single());
            Assert.Null(store.Match("icm1"));
        }

        [Fact]
        public void APressOnAnotherDeviceSwitchesAutoAnswerTalksAndNoDeviceFails()
        {
            var store = new ConnectionStore();
            var strategy = Intercom(store, AudioDeviceTarget.LeftHandset);
            Press(strategy, IntercomInvokeMode.ReceiveOnly);

            // ConjugateDevice with Mic while the channel is open on LeftHandset is reported as a
            // device switch onto Mic.
            var switched = Press(strategy, IntercomInvokeMode.ConjugateDevice, AudioDeviceTarget.Mic);
            Assert.True(switched.IsSwitchingDevice);
            Assert.Equal(AudioDeviceTarget.Mic, switched.ToConnect.Device);

            // Disconnect releases exactly the switched connection; AutoAnswer afterwards opens a
            // new one in TalkListen mode.
            Assert.Same(switched.ToConnect, Press(strategy, IntercomInvokeMode.Disconnect).ToRelease.Single());
            Assert.Equal(IntercomMode.TalkListen, Press(strategy, IntercomInvokeMode.AutoAnswer).ToConnect.InvokeMode);

            // A fresh store and a device manager that returns None: AutoAnswer fails and connects
            // nothing.
            var none = Press(Intercom(new ConnectionStore(), AudioDeviceTarget.None), IntercomInvokeMode.AutoAnswer);
            Assert.Equal(ConnectionResultOutcome.Failed, none.Outcome);
            Assert.Null(none.ToConnect);
        }

        [Fact]
        public void ADynamicIntercomConnectsAsADynamicCallAndDropsOnDropOrPower()
        {
            var store = new ConnectionStore();
            var strategy = new SipDynamicIntercomConnectionStrategy(store, Devices(AudioDeviceTarget.RightHandset), Make<IUserPreferenceCacheService>());
            var call = Make<IConnectionUnderlying>(("get_C9RefNum", "dyn1"), ("get_CallType", CallType.Intercom));

            // Play connects the SIP call in Dynamic mode on the device manager's RightHandset.
            var played = strategy.Execute(new SipDynamicIntercomConnectionRequest(call, IntercomInvokeMode.Play));
            Assert.Equal(IntercomMode.Dynamic, played.ToConnect.InvokeMode);
            Assert.Equal(AudioDeviceTarget.RightHandset, played.ToConnect.Device);
            // DropOrPower releases that same connection; AutoAnswer afterwards connects in Talk
            // mode.
            Assert.Same(played.ToConnect, strategy.Execute(new SipDynamicIntercomConnectionRequest(call, IntercomInvokeMode.DropOrPower)).ToRelease.Single());
            Assert.Equal(IntercomMode.Talk, strategy.Execute(new SipDynamicIntercomConnectionRequest(call, IntercomInvokeMode.AutoAnswer)).ToConnect.InvokeMode);
        }

        [Fact]
        public void AnIntercomCallRequestUsesTheCallsOwnDeviceBeforeTheIntercomDefault()
        {
            var strategy = new SipIntercomConnectionRequestStrategy(new ConnectionStore(), Devices(AudioDeviceTarget.LeftHandset), Make<IUserPreferenceCacheService>());
            var callInfo = Make<ISipIntercomCallInfo>(("get_C9RefNum", "req1"), ("get_DeviceTarget", AudioDeviceTarget.Mic));

            // The call info's own DeviceTarget, Mic, wins over the intercom default LeftHandset,
            // and ConnectAll yields Request mode.
            var result = strategy.Execute(new SipIntercomConnectionRequestRequest(callInfo, IntercomInvokeMode.ConnectAll, null, InvokeSource.Ui));

            Assert.Equal(AudioDeviceTarget.Mic, result.ToConnect.Device);
            Assert.Equal(IntercomMode.Request, result.ToConnect.InvokeMode);
        }
        // Under the names the button sends: a press (Connect) answers, the toast's AutoAnswer takes
        // the device, and ReleaseCall hangs up.
        [Fact]
        public void ARingDownLineConnectsOnItsDeviceTakingTheActiveLineThereAndReleaseEndsIt()
        {
            var store = new ConnectionStore();
            var devices = Devices(AudioDeviceTarget.LeftHandset);
            // The ring-down strategy reads General and Pbx, so both get fresh default objects.
            var prefs = Make<IUserPreferenceCacheService>(("get_General", new General()), ("get_Pbx", new DrameNix.Common.Components.UserPreferences.Pbx()));
            var strategy = new RingDownConnectionStrategy(store, devices, prefs);
            var line1 = Make<IRingDownViewModel>(("get_C9RefNum", "rd1"), ("get_CallType", CallType.RingDown));
            var line2 = Make<IRingDownViewModel>(("get_C9RefNum", "rd2"), ("get_CallType", CallType.RingDown));

            // Both lines target LeftHandset: the first connects there, and the second,
            // auto-answered, releases the first as it takes the device.
            var first = strategy.Execute(new RingDownConnectionRequest(InvokeSource.Hardware, devices, line1, RingDownInvokeMode.Connect, null, false));
            var second = strategy.Execute(new RingDownConnectionRequest(InvokeSource.User, devices, line2, RingDownInvokeMode.AutoAnswer, null, false));

            Assert.Equal(AudioDeviceTarget.LeftHandset, first.ToConnect.Device);
            Assert.Same(first.ToConnect, second.ToRelease.Single());
            // ReleaseCall on line2 releases its connection, leaving the store empty.
            Assert.Same(second.ToConnect, strategy.Execute(new RingDownConnectionRequest(InvokeSource.Ui, devices, line2, RingDownInvokeMode.ReleaseCall, null, false)).ToRelease.Single());
            Assert.Empty(store.GetAllConnections());
        }

        [Fact]
        public void AShoutOpensOnKeyDownAndClosesOnKeyUp()
        {
            var store = new ConnectionStore();
            // GetDefaultDevice gives Mic and IsDeviceUsable is true for any device, while
            // PreSelectedDevice is None.
            var devices = Make<IAudioDeviceManager>(("get_PreSelectedDevice", AudioDeviceTarget.None), ("GetDefaultDevice", AudioDeviceTarget.Mic), ("IsDeviceUsable", true));
            var prefs = Make<IUserPreferenceCacheService>(("get_General", new General { IsMultiPressEnabled = true }), ("get_Pbx", new DrameNix.Common.Components.UserPreferences.Pbx()));
            var strategy = new ShoutDownConnectionStrategy(Make<ILogService>(), store, devices, prefs);
            var shout = Make<IShoutDownViewModel>(("get_C9RefNum", "sd1"), ("get_CallType", CallType.ShoutDown));

            // Down opens on Mic; the matching Up releases that same connection and removes "sd1"
            // from the store.
            var down = strategy.Execute(new ShoutDownConnectionRequest(InvokeSource.Hardware, shout, CompositeInvokeMode.Down, null, AudioDeviceAvailable.Default));
            var up = strategy.Execute(new ShoutDownConnectionRequest(InvokeSource.Hardware, shout, CompositeInvokeMode.Up, null, AudioDeviceAvailable.Default));

            Assert.Equal(AudioDeviceTarget.Mic, down.ToConnect.Device);
            Assert.Same(down.ToConnect, up.ToRelease.Single());
            Assert.Null(store.Match("sd1"));
        }
    }
}
