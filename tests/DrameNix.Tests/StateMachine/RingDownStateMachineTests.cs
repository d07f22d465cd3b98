/*
 * Exercises the ring-down transition table. Given the previous state and the far-end, peer and
 * self flags, GetState returns the next state and the table row that matched, and for a press from
 * Idle it also returns the actions to run. A combination the table does not cover gets no default
 * answer: the match fails with MatchFailureException.
 */
using C9StateMachine;
using Microsoft.FSharp.Core;
using Xunit;

namespace DrameNix.Tests.StateMachine
{
    public class RingDownStateMachineTests
    {
        /// <summary>
        /// Fixes the other three preconditions to false, so each case varies only far-end active,
        /// has-far-end, peer active, self active and self hold. Self hold defaults to false, so
        /// only the AllBusy cases set it.
        /// </summary>
        private static RingDownStateChange Next(RingDownState previous, bool farendActive, bool hasFarEnd, bool peerActive, bool selfActive, bool selfHold = false)
        {
            return RingDownStateMachine.GetState(new RingDownStatePreconditions(previous, false, farendActive, false, hasFarEnd, peerActive, false, selfActive, selfHold));
        }

        [Fact]
        public void PressingAnIdleRingDownRingsTheFarEndAndStartsTheRecord()
        {
            var change = Next(RingDownState.Idle, false, true, false, true);

            Assert.Equal(RingDownState.IRing, change.State);
            // The action list is compared element by element, so the four actions must come in
            // exactly this order.
            Assert.Equal(new[] { RingDownTransitionAction.PlayRing, RingDownTransitionAction.ArStartInit, RingDownTransitionAction.UcidCreate, RingDownTransitionAction.HsStart }, change.Actions);
            Assert.Equal(11, change.RowId);
        }

        [Theory]
        [InlineData(true, true, false, false, false, "URing", 13)]   // the far end rings us
        [InlineData(true, true, true, false, false, "UBusy", 14)]    // a peer took it
        [InlineData(false, false, false, false, false, "Offline", 15)]
        public void FromIdle(bool farendActive, bool hasFarEnd, bool peerActive, bool selfActive, bool selfHold, string next, int row)
        {
            var change = Next(RingDownState.Idle, farendActive, hasFarEnd, peerActive, selfActive, selfHold);

            Assert.Equal((next, row), (change.State.ToString(), change.RowId));
        }

        [Theory]
        [InlineData(true, true, false, true, false, "AllBusy", 66)]
        [InlineData(true, true, false, true, true, "IHold", 64)]
        [InlineData(false, true, false, false, false, "Idle", 73)]
        [InlineData(false, false, false, true, false, "Offline", 67)]
        public void FromAllBusy(bool farendActive, bool hasFarEnd, bool peerActive, bool selfActive, bool selfHold, string next, int row)
        {
            var change = Next(RingDownState.AllBusy, farendActive, hasFarEnd, peerActive, selfActive, selfHold);

            Assert.Equal((next, row), (change.State.ToString(), change.RowId));
        }

        [Fact]
        public void AnUnlistedCombinationFailsTheMatch()
        {
            // Idle with the far end active but no far end present matches no row, and neither does
            // this input from Invalid. Unlike the SIP intercom machine, which answers Invalid,
            // this machine throws.
            Assert.Throws<MatchFailureException>(() => Next(RingDownState.Idle, true, false, false, false));
            Assert.Throws<MatchFailureException>(() => Next(RingDownState.Invalid, false, true, false, false));
        }
    }
}
