/*
 * Checks the mapping helpers that turn call manager states into activity record events and call
 * well categories. Each stop reason gives one stop record with a Cr and CrEvent pair, each start
 * action gives one or more start records, and UI states are sorted into ready-for-call-well and
 * in-activities. Every row pins one pair, so a renamed or remapped state fails as its own case.
 */
using C9CallTypes.Pbx.ActivityRecord;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Services.CallManager;
using Xunit;

namespace DrameNix.Tests.Pbx
{
    /// <summary>
    /// The call manager sets a call's state and stop reason under one name and the call well, the
    /// activity record and the connection strategy read them under another.
    /// </summary>
    public class CallStateNamesTests
    {
        /// <summary>
        /// Hold, transfer and conference reasons all share Cr "hold" with distinct events; local
        /// hang-up and far-end transfer completion share Cr "stop".
        /// </summary>
        [Theory]
        [InlineData(CallStopReasons.FinishedByLocalHungup, "stop", "UserRelease")]
        [InlineData(CallStopReasons.HoldActivated, "hold", "onHold")]
        [InlineData(CallStopReasons.TransferActivated, "hold", "onHoldXfer")]
        [InlineData(CallStopReasons.ConferenceActivated, "hold", "onHoldConf")]
        [InlineData(CallStopReasons.CompleteTransferFarendAction, "stop", "UserReleaseXfer")]
        public void StopReasonsTheCallManagerSetsGiveTheirActivityRecord(CallStopReasons reason, string cr, string crEvent)
        {
            var ar = reason.ToStopArEvent();

            Assert.Equal(cr, ar.Cr);
            Assert.Equal(crEvent, ar.CrEvent);
        }

        /// <summary>
        /// A placed call gives two Initiated records and an accepted or barge call one; every
        /// record has Cr "start".
        /// </summary>
        [Theory]
        [InlineData(CallStartAction.Placed, "Initiated", 2)]
        [InlineData(CallStartAction.Accepted, "Answered", 1)]
        [InlineData(CallStartAction.Barge, "BargeIn", 1)]
        public void StartActionsTheCallManagerSetsGiveTheirActivityRecords(CallStartAction action, string crEvent, int count)
        {
            var ars = action.ToStartArEvents();

            Assert.Equal(count, ars.Count);
            Assert.Equal("start", ars[0].Cr);
            Assert.All(ars, ar => Assert.Equal(crEvent, ar.CrEvent));
        }

        [Fact]
        public void AnEstablishedCallHasNoStopRecord()
        {
            // Active is not a stop reason, so ToStopArEvent returns null for it.
            Assert.Null(CallStopReasons.Active.ToStopArEvent());
        }

        [Fact]
        public void EstablishedAndRingingCallsAreReadyForTheCallWell_HeldAndDiallingCallsAreInActivities()
        {
            // SwitchCall and Waiting are ready for the call well and Held is not; Held, Inviting
            // and TransferHold are listed in activities but Connected is not.
            Assert.True(CallUiStates.SwitchCall.IsCallWellReady());
            Assert.True(CallUiStates.Waiting.IsCallWellReady());
            Assert.False(CallUiStates.Held.IsCallWellReady());

            Assert.True(CallUiStates.Held.IsInActivities());
            Assert.True(CallUiStates.Inviting.IsInActivities());
            Assert.True(CallUiStates.TransferHold.IsInActivities());
            Assert.False(CallUiStates.Connected.IsInActivities());
        }
    }
}
