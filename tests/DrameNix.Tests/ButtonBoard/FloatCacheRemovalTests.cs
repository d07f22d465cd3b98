using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using Xunit;

namespace DrameNix.Tests.ButtonBoard
{
    public class FloatCacheRemovalTests
    {
        // A floated button whose line changed type keeps its place instead of failing the update.
        [Fact]
        public void AFloatedButtonWhoseLineChangedTypeIsNotRemoved()
        {
            IConnectionState current = RingDownState.Idle;

            Assert.False(current.CanRemove(ShoutDownState.UBusy, true));
        }
    }
}
