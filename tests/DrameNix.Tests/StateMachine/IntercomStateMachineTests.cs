/*
 * Checks the intercom and SIP intercom transition tables by passing a previous state and a set of
 * line flags to GetState. Each test then compares the resulting state with the row id, plus either
 * the auto-drop flag or the ordered action list. The previous state is looked up by name through
 * reflection, so each data row can give it as a string.
 */
using C9StateMachine;
using Xunit;

namespace DrameNix.Tests.StateMachine
{
    public class IntercomStateMachineTests
    {
        [Theory]
        [InlineData("Idle", true, true, true, true, false, false, "IRing", 12, false)]    // I call a peer
        [InlineData("IRing", true, true, false, true, true, true, "AllBusy", 27, false)]  // the peer answers
        [InlineData("AllBusy", false, true, false, true, true, true, "UBusy", 25, false)] // I release, the peer talks on
        [InlineData("AllBusy", false, true, false, true, false, false, "Idle", 6, true)]  // both released
        [InlineData("Idle", true, false, false, true, false, false, "Invalid", 30, true)] // talking without the channel
        public void IntercomLine(string previous, bool talking, bool channel, bool p2p, bool others, bool othersChannel, bool othersTalking, string next, int row, bool autoDrop)
        {
            // IntercomState exposes its cases as static properties, so
            // GetProperty(previous).GetValue(null) turns a name such as "IRing" into that case. A
            // misspelt name makes GetProperty return null, and the test then fails with an
            // exception rather than an assertion.
            var previousState = (IntercomState)typeof(IntercomState).GetProperty(previous).GetValue(null);
            var change = IntercomStateMachine.GetState(new StatePreconditions(previousState, talking, channel, p2p, others, othersChannel, othersTalking));

            // The three results are compared as one tuple, so a failing row reports all three
            // together. For example, the peer answering from IRing must give AllBusy at row 27
            // without auto-drop.
            Assert.Equal((next, row, autoDrop), (change.State.ToString(), change.RowId, change.AutoDrop));
        }

        [Fact]
        public void SipIntercomRingsInAndRejectsUnknownCombinations()
        {
            var ringing = SipIntercomStateMachine.GetState(new SipIntercomStatePreconditions(IntercomState.Idle, true, false, true, false, true, false, false));
            var unknown = SipIntercomStateMachine.GetState(new SipIntercomStatePreconditions(IntercomState.Idle, true, false, false, true, false, false, false));

            Assert.Equal((IntercomState.URing, 13), (ringing.State, ringing.RowId));
            Assert.Equal(new[] { TransitionAction.ReceiveCall, TransitionAction.HsStart }, ringing.Actions);
            // A combination with no matching row does not throw. It comes back as Idle with row id
            // 0 and the single Invalid action.
            Assert.Equal((IntercomState.Idle, 0), (unknown.State, unknown.RowId));
            Assert.Equal(new[] { TransitionAction.Invalid }, unknown.Actions);
        }
    }
}
