/*
 * Checks the CDT transition tables by feeding them preconditions and comparing the next state,
 * next machine number and rule row. Pre turns a space-separated list of flag names into the
 * eighteen booleans CdtStatePreconditions takes, in the order of Flags. State reads a CdtState by
 * its static property name, so cases can be written as text. The box-on and unsupervised tables
 * take their own precondition types. CtiCdtStateMachine maps a change between two states to a
 * remote status code, a reason, and whether it is sent.
 */
using System;
using System.Linq;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.SoParsing;
using C9StateMachine;
using Xunit;

namespace DrameNix.Tests.StateMachine
{
    // The CDT tables as the SO parsing service picks them by the line's machine: Zero (normal), One
    // (leg 1 supervisor), Two (leg 2 supervisor), Three (leg 1 peer), Four (leg 2 peer), Five (box
    // on), Six (unsupervised). Each case: previous state, the flags that are set, next state,
    // next machine, rule row.
    public class CdtStateMachineTests
    {
        /// <summary>
        /// The order must match CdtStatePreconditions' constructor after the previous state. A name
        /// in a case that is not listed here is ignored and leaves every flag false.
        /// </summary>
        private static readonly string[] Flags = { "PeerHold", "ConCh", "GwActive", "GwChannel", "GwConnected", "GwMicOn", "HasFarEnd", "InConf", "InConfLeg1", "InConfLeg2", "IsSupervisor", "MeConfHold", "MeTransferHold", "PeerConfHold", "PeerMicOn", "PeerTransferHold", "SelfHold", "SelfMicOn" };

        /// <summary>
        /// CdtState values are static properties, not enum members, so they are looked up by
        /// reflection. An unknown name makes GetProperty return null, and the call then throws.
        /// </summary>
        private static CdtState State(string name) => (CdtState)typeof(CdtState).GetProperty(name).GetValue(null);

        private static CdtStatePreconditions Pre(string previous, string set)
        {
            // Example: "HasFarEnd SelfMicOn" sets indexes 6 and 17 only. An empty set splits into
            // one empty name, which matches no flag, so every flag is false.
            bool[] f = Flags.Select(n => set.Split(' ').Contains(n)).ToArray();
            return new CdtStatePreconditions(State(previous), f[0], f[1], f[2], f[3], f[4], f[5], f[6], f[7], f[8], f[9], f[10], f[11], f[12], f[13], f[14], f[15], f[16], f[17]);
        }

        /// <summary>
        /// Returns the change so a test can also check its actions.
        /// </summary>
        private static CdtStateChange Check(Func<CdtStatePreconditions, CdtStateChange> table, string previous, string set, string next, int machine, int row)
        {
            var change = table(Pre(previous, set));
            // The state is compared by its ToString text, which lets the cases name states as
            // strings.
            Assert.Equal((next, machine, row), (change.State.ToString(), change.StateMachine, change.RowId));
            return change;
        }

        [Fact]
        public void GoingOffHookOnAnIdleLineStartsACallRecord()
        {
            // An idle line with a far end and its own mic on becomes Initiated by row 14 of
            // machine Zero. That row starts a call record and sets CrUcid to create.
            var change = Check(CdtStateMachineZero.GetState, "Idle", "HasFarEnd SelfMicOn", "Initiated", 0, 14);

            Assert.True(change.CrAction.Cr.IsStart);
            Assert.True(change.CrAction.CrUcid.IsCreate);
        }

        /// <summary>
        /// IsSupervisor with InConfLeg1 hands the line to machine 1, and with InConfLeg2 to machine
        /// 2. Without IsSupervisor, leg 1 goes to machine 3 and leg 2 to machine 4. Idle with no
        /// flags is Offline by row 18, while PeerMicOn alone matches no row and yields Invalid with
        /// row 0.
        /// </summary>
        [Theory]
        [InlineData("Idle", "", "Offline", 0, 18)]
        [InlineData("Idle", "PeerMicOn", "Invalid", 0, 0)]
        [InlineData("AllBusy", "GwChannel GwMicOn HasFarEnd SelfHold SelfMicOn", "AllHold", 0, 82)]
        [InlineData("IConferenceHold", "GwChannel GwMicOn HasFarEnd InConfLeg1 IsSupervisor MeConfHold SelfMicOn", "IConferenceHold", 1, 171)]
        [InlineData("AllBusy", "GwChannel GwMicOn HasFarEnd InConfLeg2 IsSupervisor SelfMicOn", "AllBusy", 2, 175)]
        [InlineData("AllBusy", "GwChannel GwMicOn HasFarEnd InConfLeg1 PeerConfHold PeerMicOn SelfMicOn", "AllBusy", 3, 185)]
        [InlineData("AllBusy", "GwChannel GwMicOn HasFarEnd InConfLeg2 PeerMicOn SelfMicOn", "AllBusy", 4, 195)]
        public void NormalTableHandsConferenceLegsToTheirTables(string previous, string set, string next, int machine, int row)
        {
            Check(CdtStateMachineZero.GetState, previous, set, next, machine, row);
        }

        [Fact]
        public void FarEndRingingPlaysTheRungTone()
        {
            // Gateway channel and mic with a far end, but without the line's own mic, gives URing,
            // and its only ring action is PlayRung.
            var change = Check(CdtStateMachineZero.GetState, "Idle", "GwChannel GwMicOn HasFarEnd", "URing", 0, 16);

            Assert.Equal(new[] { RingAction.PlayRung }, change.RingAction);
        }

        // Zero hands a line whose peer talks on leg 1 of a conference to the leg 1 peer machine as
        // UBusy; the SO parsing service reads the next identical SO with that machine's table.
        [Fact]
        public void AUBusyLineHandedToLegOnePeerStaysUBusyOnTheNextIdenticalSo()
        {
            const string set = "GwChannel GwMicOn HasFarEnd InConfLeg1 PeerMicOn";
            // From Offline, the Normal table hands this line to Leg1Peer as UBusy.
            var handed = CdtSoParsingService.GetStateChange(CloudDialToneStateMachine.Normal, Pre("Offline", set));
            Assert.Equal((CdtState.UBusy, (int)CloudDialToneStateMachine.Leg1Peer), (handed.State, handed.StateMachine));

            // Casting StateMachine back to the enum selects the table for the next SO, which is
            // how the parsing service chains the tables.
            var next = CdtSoParsingService.GetStateChange((CloudDialToneStateMachine)handed.StateMachine, Pre("UBusy", set));

            Assert.Equal((CdtState.UBusy, (int)CloudDialToneStateMachine.Leg1Peer, 14), (next.State, next.StateMachine, next.RowId));
        }

        /// <summary>
        /// Each case runs with two different previous states and must give the same result. Without
        /// InConf the line returns to machine 0, and InConf without a far end is Offline while
        /// staying on machine 2.
        /// </summary>
        [Theory]
        [InlineData("HasFarEnd InConf SelfMicOn", "AllBusy", 2, 2)]
        [InlineData("HasFarEnd InConf MeConfHold SelfMicOn", "IConferenceHold", 2, 4)]
        [InlineData("HasFarEnd SelfMicOn", "Initiated", 0, 7)]
        [InlineData("InConf", "Offline", 2, 36)]
        public void LegTwoSupervisorTableIgnoresThePreviousState(string set, string next, int machine, int row)
        {
            Check(CdtStateMachineTwo.GetState, "Idle", set, next, machine, row);
            Check(CdtStateMachineTwo.GetState, "AllBusy", set, next, machine, row);
        }

        /// <summary>
        /// UBusy with GwChannel and no InConf leaves the peer table for machine 0 as URing. Idle
        /// inside a conference matches no row and gives Invalid with row 0.
        /// </summary>
        [Theory]
        [InlineData("UBusy", "HasFarEnd InConf", "UBusy", 4, 12)]
        [InlineData("UBusy", "HasFarEnd InConf SelfMicOn", "AllBusy", 4, 13)]
        [InlineData("UBusy", "GwChannel HasFarEnd", "URing", 0, 17)]
        [InlineData("AllBusy", "HasFarEnd InConf SelfHold SelfMicOn", "IHold", 4, 3)]
        [InlineData("Idle", "HasFarEnd InConf", "Invalid", 0, 0)]
        public void LegTwoPeerTable(string previous, string set, string next, int machine, int row)
        {
            Check(CdtStateMachineFour.GetState, previous, set, next, machine, row);
        }

        [Theory]
        [InlineData(true, true, true, false, true, true, "AllBusy", 5, 2)]
        [InlineData(true, true, true, true, false, false, "UBusy", 0, 9)]
        [InlineData(false, false, true, false, true, false, "Initiated", 5, 8)]
        [InlineData(false, false, false, false, true, false, "Offline", 5, 13)]
        [InlineData(false, false, false, false, false, false, "Offline", 0, 14)]
        public void BoxOnTable(bool gw, bool gwMic, bool farEnd, bool peer, bool self, bool selfMic, string next, int machine, int row)
        {
            // The previous state is always Idle, and the flag between peer and self is always
            // false.
            var change = CdtStateMachineFive.GetState(new CdtBoxOnStatePreconditions(CdtState.Idle, gw, gwMic, farEnd, peer, false, self, selfMic));

            Assert.Equal((next, machine, row), (change.State.ToString(), change.StateMachine, change.RowId));
            // Only rows 8 and 13 carry AutoDrop: both have self set with no gateway channel and no
            // peer.
            Assert.Equal(row is 8 or 13, change.Actions.Contains(CdtTransitionAction.AutoDrop));
        }

        [Theory]
        [InlineData(true, true, false, false, false, false, true, "AllBusy", 6, 2)]
        [InlineData(true, true, true, false, false, false, true, "IConferenceHold", 6, 5)]
        [InlineData(true, true, false, false, false, true, true, "IHold", 6, 11)]
        [InlineData(true, false, false, false, false, false, true, "Initiated", 6, 18)]
        [InlineData(true, false, false, false, false, false, false, "Idle", 0, 22)]
        [InlineData(false, false, false, false, false, false, true, "Invalid", 6, 24)]
        public void UnsupervisedTable(bool farEnd, bool inConf, bool meConfHold, bool peerConfHold, bool peerMic, bool selfHold, bool selfMic, string next, int machine, int row)
        {
            // The previous state is always AllBusy, and the flag before farEnd is always false.
            var change = CdtStateMachineSix.GetState(new CdtOwnerlessStatePreconditions(CdtState.AllBusy, false, farEnd, inConf, meConfHold, peerConfHold, peerMic, selfHold, selfMic));

            Assert.Equal((next, machine, row), (change.State.ToString(), change.StateMachine, change.RowId));
        }

        /// <summary>
        /// Example: Initiated to Idle gives code 1, with reason 16 when the far end drops and
        /// reason 12 when nobody drops. Idle to AllHold is not sent and reports -1 for both code
        /// and reason.
        /// </summary>
        [Theory]
        [InlineData("Idle", "Initiated", 0, 6, 11, true)]
        [InlineData("Initiated", "Idle", 1, 1, 16, true)]
        [InlineData("Initiated", "Idle", 0, 1, 12, true)]
        [InlineData("Idle", "AllHold", 0, -1, -1, false)]
        public void RemoteStatusOfACdtLine(string from, string to, int dropping, int code, int reason, bool send)
        {
            // Maps the case's dropping index 0 to 3 onto None, FarEnd, User and Peer.
            var dropper = new[] { CtiDropping.None, CtiDropping.FarEnd, CtiDropping.User, CtiDropping.Peer }[dropping];
            var status = CtiCdtStateMachine.GetStatus(new CtiCdtStatePreconditions(State(from), State(to), dropper));

            Assert.Equal((code, reason, send), (status.StatusCode, status.StatusReason, status.Send));
        }
    }
}
