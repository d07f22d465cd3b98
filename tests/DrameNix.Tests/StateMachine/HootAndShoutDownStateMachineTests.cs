/*
 * Checks the hoot and shoutdown state tables case by case, reading states by their static property
 * names. Hoot goes through NonMultiCastHootStateMachine with the sessions, own mic and other mic
 * flags, and must give the next state, the rule row and the first call record type. Shoutdown uses
 * an instance of ShoutDownStateMachine that takes a tuple. CtiShoutDownStateMachine gives the
 * remote status for a move between two shoutdown states.
 */
using System;
using C9StateMachine;
using Xunit;

namespace DrameNix.Tests.StateMachine
{
    public class HootAndShoutDownStateMachineTests
    {
        /// <summary>
        /// Example: the first change from Offline to Active records "CallStart", while the later
        /// mic changes, and the AllBusy line that loses its sessions and goes Offline by row 24,
        /// record "ptt".
        /// </summary>
        [Theory]
        [InlineData("Offline", true, false, false, "Active", 2, "CallStart")]
        [InlineData("Active", true, true, false, "IBusy", 6, "ptt")]
        [InlineData("IBusy", true, true, true, "AllBusy", 13, "ptt")]
        [InlineData("AllBusy", false, false, false, "Offline", 24, "ptt")]
        public void HootLine(string previous, bool sessions, bool iMic, bool uMic, string next, int row, string crType)
        {
            // An unknown state name makes GetProperty return null, and the call then throws.
            var previousState = (HootState)typeof(HootState).GetProperty(previous).GetValue(null);
            var change = NonMultiCastHootStateMachine.GetState(new NonMultiCastHootStatePreconditions(previousState, sessions, iMic, uMic));

            Assert.Equal((next, row, crType), (change.State.ToString(), change.RowId, change.CrType1));
        }

        [Theory]
        [InlineData("Offline", true, false, false, false, "Active")]
        [InlineData("Active", true, true, false, false, "IBusy")]
        [InlineData("Active", true, true, true, false, "AllBusy")]
        [InlineData("Active", true, false, false, true, "UBusy")]
        [InlineData("UBusy", false, false, false, false, "Offline")]
        public void ShoutDownLine(string previous, bool others, bool iMic, bool uMic, bool ringing, string next)
        {
            var previousState = (ShoutDownState)typeof(ShoutDownState).GetProperty(previous).GetValue(null);

            // Tuple order: previous state, others present, own mic, other mic, ringing.
            Assert.Equal(next, new ShoutDownStateMachine().GetState(Tuple.Create(previousState, others, iMic, uMic, ringing)).ToString());
        }

        [Fact]
        public void ShoutDownRemoteStatus()
        {
            var answered = CtiShoutDownStateMachine.GetStatus(new CtiShoutDownStatePreconditions(ShoutDownState.UBusy, ShoutDownState.AllBusy));

            // The rule row is checked along with the code and reason, so a different row giving
            // the same status still fails.
            Assert.Equal((18, 11, 7), (answered.StatusCode, answered.StatusReason, answered.RowId));
        }
    }
}
