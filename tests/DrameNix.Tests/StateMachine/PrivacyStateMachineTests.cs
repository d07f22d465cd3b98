/*
 * Checks how the CDT and ring-down privacy machines decide two things: whether a line is shown
 * locked, and whether its button can still be pressed. Both come from the active, private and
 * exclusive-hold flags of the station and its peer.
 */
using C9StateMachine;
using Xunit;

namespace DrameNix.Tests.StateMachine
{
    public class PrivacyStateMachineTests
    {
        [Theory]
        [InlineData(true, true, false, true, true, true)]     // both active, private peer: lock, still pressable
        [InlineData(true, false, false, true, false, true)]   // peer not active: its privacy does not count
        [InlineData(false, true, false, false, false, true)]  // only the peer active, public: free
        [InlineData(false, true, true, false, true, false)]   // peer on exclusive hold: locked out
        [InlineData(false, true, false, true, true, false)]   // private peer: locked out
        public void CdtLinePrivacyFollowsBothSides(bool selfActive, bool peerActive, bool peerExclusiveHold, bool peerPrivate, bool displayLock, bool canClick)
        {
            // The third precondition is always false here. The constructor takes peer private
            // before peer exclusive hold, the reverse of the order in the data rows, so the two
            // arguments are swapped when passed on.
            var change = CdtPrivacyStateMachine.GetPrivacy(new CdtPrivacyPreconditions(selfActive, peerActive, false, peerPrivate, peerExclusiveHold));

            Assert.Equal(displayLock, change.DisplayLock);
            Assert.Equal(canClick, change.CanClickButton);
        }

        [Theory]
        [InlineData(true, true, false, true, true, true)]
        [InlineData(true, false, false, true, false, true)]
        [InlineData(false, true, false, true, true, false)]
        [InlineData(false, false, true, true, false, true)]
        public void RingDownPrivacyBlocksOnlyAnInactiveStationFacingAPrivatePeer(bool selfActive, bool peerActive, bool selfPrivate, bool peerPrivate, bool displayLock, bool canClick)
        {
            // Clicking is refused only where this station is inactive and an active peer is
            // private. An active station with a private peer is locked but may still press, and
            // the privacy of an inactive peer, or of the station itself, locks nothing.
            var change = RingDownPrivacyStateMachine.GetPrivacy(new RingDownPrivacyPreconditions(selfActive, peerActive, selfPrivate, peerPrivate));

            Assert.Equal(displayLock, change.DisplayLock);
            Assert.Equal(canClick, change.CanClickButton);
        }
    }
}
