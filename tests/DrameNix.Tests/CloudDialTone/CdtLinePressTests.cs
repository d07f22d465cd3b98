/*
 * Drives one cloud dial tone line through the presses it receives and checks what the state parser
 * and its logger produce. The first test sends a sequence of invoke modes through one
 * CdtActionStrategy backed by a real ConnectionStore, so each press acts on the connection the
 * previous press left behind. The second test computes a line's state change and a ring-down state
 * from fixed preconditions, then checks the JSON a SocketObjectRecorder writes for both.
 */
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.SoParsing;
using C9StateMachine;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Tests.Components;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using Xunit;

namespace DrameNix.Tests.CloudDialTone
{
    public class CdtLinePressTests
    {
        // A line's press, hold, resume and hang-up under the names the line, the call well and the
        // manager send, through the action strategy that DialPadModule registers.
        [Fact]
        public void APressAnswersTheHoldIsSentAndTheCallWellResumesAndHangsUp()
        {
            // The store starts empty and records every connection the strategy creates or
            // releases.
            var store = new ConnectionStore();
            var strategy = new CdtActionStrategy(store,
                Fake.Of<IAudioDeviceManager>((n, a) => n == "GetTargetDevice" ? AudioDeviceTarget.LeftHandset : null),
                Fake.Of<IUserPreferenceCacheService>((n, a) => n == "get_Pbx" ? new DrameNix.Common.Components.UserPreferences.Pbx() : null));
            var line = Fake.Of<ICdtExtensionAppearanceModel>((n, a) => n switch { "get_C9RefNum" => "CDT_3_1", "get_CallType" => CallType.CloudDialTone, _ => null });
            // Every press uses the same line and InvokeSource.Ui and differs only by its mode.
            CdtActionResult Send(CloudDialToneInvokeMode mode) => strategy.Execute(new CdtActionRequest(line, mode, null, InvokeSource.Ui));

            // MouseDown on an idle line creates the connection and returns it to be connected on
            // the device the audio fake names.
            var answered = (CloudDialToneConnection)Send(CloudDialToneInvokeMode.MouseDown).ToConnect;
            Assert.True(answered.IsConnected());
            Assert.Equal(AudioDeviceTarget.LeftHandset, answered.Device);

            // The hold returns exactly one connection, and that connection is no longer active.
            var held = Assert.Single(Send(CloudDialToneInvokeMode.HoldCall).ToHold);
            Assert.False(held.IsActive);

            // Exclusive reconnects the held line.
            Assert.True(((CloudDialToneConnection)Send(CloudDialToneInvokeMode.Exclusive).ToConnect).IsConnected());
            // DisconnectCall releases the single connection by its C9RefNum, which leaves the
            // store empty.
            Assert.Equal("CDT_3_1", Assert.Single(Send(CloudDialToneInvokeMode.DisconnectCall).ToRelease).Id);
            Assert.Empty(store.GetAllConnections());
        }

        // The parsing service logs each state change of a line before it sets the line's state, and
        // a ring-down logs its own before it takes the press it allows.
        [Fact]
        public void TheStateChangeOfARingingLineIsWrittenToTheSocketObjectLog()
        {
            var recorder = new SocketObjectRecorder("CDT_3_1", RecorderReason.SocketObjectEvent);
            // The first argument is the line's current state, Idle; the remaining flags are passed
            // positionally in the order the constructor takes them.
            var preconditions = new CdtStatePreconditions(CdtState.Idle, false, false, false, true, false, true, true, false, false, false, false, false, false, false, false, false, false, false);
            // Computed on the Normal machine, these preconditions give URing, as the assertion
            // below checks.
            var change = CdtSoParsingService.GetStateChange(CloudDialToneStateMachine.Normal, preconditions);
            var states = new RingDownStatePreconditions(RingDownState.Idle, false, false, false, true, false, false, true, false);

            // The anonymous object is serialized into the message, so the change's Case name
            // appears in the JSON.
            var logged = recorder.GenerateMessage(new { Source = "Standard", PreConditions = preconditions, StateChange = change }, RecordedWhen.StateMachineResult);
            // The ring-down message carries the preconditions together with the state GetState
            // returns for them.
            var ringDownLogged = recorder.GenerateMessage(new { states, retValue = RingDownStateMachine.GetState(states) }, RecordedWhen.StateMachineResult);

            Assert.Equal(CdtState.URing, change.State);
            // The standard state change is logged with Case PlayRung.
            Assert.Contains("\"Case\":\"PlayRung\"", logged);
            // The ring-down result is logged with Case PlayRing.
            Assert.Contains("\"Case\":\"PlayRing\"", ringDownLogged);
        }
    }
}
