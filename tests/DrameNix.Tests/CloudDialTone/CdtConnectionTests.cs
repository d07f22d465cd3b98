/*
 * Checks the flags a CloudDialToneConnection derives from its invoke mode and from the line state
 * it reads through ICdtStateHolder. These are being active, being connected, being busy on the
 * busylight, the hold kinds, and whether tone mode is allowed from a given source.
 */
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9StateMachine;
using DrameNix.Common.DialPadState;
using MineTra.Contracts;
using Xunit;

namespace DrameNix.Tests.CloudDialTone
{
    public class CdtConnectionTests
    {
        /// <summary>
        /// State is settable and starts at AllBusy, so the test can move the line after the
        /// connection has been built.
        /// </summary>
        private sealed class Line : IConnectionUnderlying, ICdtStateHolder
        {
            public string C9RefNum => "CDT_7_2";
            public CallType CallType => CallType.CloudDialTone;
            public bool GetIsReadyForCallWell() => true;
            public CdtState State { get; set; } = CdtState.AllBusy;
            public string GetExtensionNumber() => "4001";
        }

        [Fact]
        public void ConnectedCallTakesTonesFromTheCallWellOnlyAndHoldsFreeTheLine()
        {
            var line = new Line();
            var call = new CloudDialToneConnection(line, AudioDeviceTarget.LeftHandset, CloudDialToneInvokeMode.Connected);

            Assert.True(call.IsActive && call.IsConnected() && call.IsBusyOnBusylight());
            Assert.True(call.CanDoToneMode(ToggleDialToneDialPadFrom.CallWell));
            Assert.False(call.CanDoToneMode(ToggleDialToneDialPadFrom.IdleLineAppearance));
            // Changing the state after construction turns tone mode off, so the connection reads
            // the line state each time it is asked.
            line.State = CdtState.PreRing;
            Assert.False(call.CanDoToneMode(ToggleDialToneDialPadFrom.CallWell));

            // A plain hold is neither active nor busy on the busylight.
            var held = new CloudDialToneConnection(line, AudioDeviceTarget.LeftHandset, CloudDialToneInvokeMode.Hold);
            Assert.False(held.IsActive || held.IsBusyOnBusylight());

            // A conference hold keeps the line busy; an exclusive (transfer) hold does not.
            var conferenceHold = new CloudDialToneConnection(line, AudioDeviceTarget.LeftHandset, CloudDialToneInvokeMode.ConferenceHold);
            Assert.True(conferenceHold.IsConferenceHold() && conferenceHold.IsExclusiveHold() && conferenceHold.IsBusyOnBusylight());
            // ExclusiveHeld counts as both a transfer hold and an exclusive hold and stays active,
            // yet it does not light the busylight.
            var transferHold = new CloudDialToneConnection(line, AudioDeviceTarget.LeftHandset, CloudDialToneInvokeMode.ExclusiveHeld);
            Assert.True(transferHold.IsTransferHold() && transferHold.IsExclusiveHold() && transferHold.IsActive);
            Assert.False(transferHold.IsBusyOnBusylight());
        }
    }
}
