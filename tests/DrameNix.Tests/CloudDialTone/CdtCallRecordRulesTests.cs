/*
 * Checks the call-record actions that GetCloudDialToneActivityRecordCrAction gives for state
 * transitions of a cloud dial-tone call. It covers start, event and stop on an outgoing call, each
 * hold kind, the two legs of a supervised conference, and user versus automatic release. Every
 * case goes through Step, so only the two states, the state machine and the gateway-connected flag
 * vary.
 */
using C9CallTypes.CloudDialTone.ActivityRecord;
using C9CallTypes.CloudDialTone.Contracts;
using C9StateMachine;
using Xunit;

namespace DrameNix.Tests.CloudDialTone
{
    public class CdtCallRecordRulesTests
    {
        /// <summary>
        /// The service is built with all seven dependencies null, so these tests cover only the
        /// rule method.
        /// </summary>
        private static readonly CloudDialToneActivityRecordService Records =
            new CloudDialToneActivityRecordService(null, null, null, null, null, null, null);

        /// <summary>
        /// Step builds preconditions from the from-state with every flag false except
        /// gateway-connected, and passes the same machine for both machine arguments.
        /// </summary>
        private static CrAction Step(CdtState from, CdtState to, CloudDialToneStateMachine machine = CloudDialToneStateMachine.Normal,
            bool gwConnected = false) =>
            Records.GetCloudDialToneActivityRecordCrAction(from, to,
                new CdtStatePreconditions(from, false, false, false, false, gwConnected, false, false, false, false, false, false, false, false, false, false, false, false, false),
                machine, machine);

        [Fact]
        public void OutgoingCallStartsARecordOnDialConnectsAndClosesWhenTheFarEndHangsUp()
        {
            // A record starts with a new UCID and stops clearing it; an event in between leaves
            // the UCID untouched.
            Assert.Equal(new CrAction(Cr.Start, CrEvent.Initiated, CrUcid.Create), Step(CdtState.Idle, CdtState.Initiated));
            Assert.Equal(new CrAction(Cr.Event, CrEvent.Connect, CrUcid.None), Step(CdtState.PreRing, CdtState.AllBusy));
            Assert.Equal(new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear), Step(CdtState.AllBusy, CdtState.Idle));
        }

        [Fact]
        public void HoldStopsAndResumeStartsTheRecordUnderTheHoldKind()
        {
            // Going on hold stops the record and leaving hold starts it again, with the same event
            // kind.
            Assert.Equal(new CrAction(Cr.Stop, CrEvent.Hold, CrUcid.None), Step(CdtState.AllBusy, CdtState.IHold));
            Assert.Equal(new CrAction(Cr.Start, CrEvent.Hold, CrUcid.None), Step(CdtState.IHold, CdtState.AllBusy));
            Assert.Equal(new CrAction(Cr.Stop, CrEvent.TranHold, CrUcid.None), Step(CdtState.AllBusy, CdtState.ITransferHold));
            Assert.Equal(new CrAction(Cr.Stop, CrEvent.ConfHold, CrUcid.None), Step(CdtState.AllBusy, CdtState.IConferenceHold));
        }

        [Fact]
        public void LeavingATransferHoldOnLegOneOfASupervisedConferenceStartsAConferenceRecord()
        {
            // The same transition gives Conf on Leg1Supervisor and TranHold on Normal, so only the
            // machine decides the kind.
            Assert.Equal(new CrAction(Cr.Start, CrEvent.Conf, CrUcid.None),
                Step(CdtState.ITransferHold, CdtState.AllBusy, CloudDialToneStateMachine.Leg1Supervisor));
            Assert.Equal(new CrAction(Cr.Start, CrEvent.TranHold, CrUcid.None),
                Step(CdtState.ITransferHold, CdtState.AllBusy, CloudDialToneStateMachine.Normal));
            // Leg two of a supervised conference writes nothing of its own.
            Assert.Equal(new CrAction(Cr.None, CrEvent.None, CrUcid.None),
                Step(CdtState.PreRing, CdtState.AllBusy, CloudDialToneStateMachine.Leg2Supervisor));
        }

        [Fact]
        public void ACallThatLeavesTheUserIsAUserReleaseAndOneThatEndsIsAnAutomaticRelease()
        {
            Assert.Equal(new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), Step(CdtState.AllBusy, CdtState.AllHeld));
            Assert.Equal(new CrAction(Cr.Stop, CrEvent.IncompleteRelease, CrUcid.Clear), Step(CdtState.IRing, CdtState.URing));
            // A swarm ring taken elsewhere closes as the user's release only while the gateway is not connected.
            Assert.Equal(new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), Step(CdtState.URing, CdtState.Idle));
            // With the gateway connected the result must differ from a user release; this test
            // does not fix what it becomes instead.
            Assert.NotEqual(new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), Step(CdtState.URing, CdtState.Idle, gwConnected: true));
        }
    }
}
