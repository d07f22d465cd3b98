using DrameNix.Common.DialPadState;
using MineTra.Contracts.Gateway.Models;
using QuabeVia.Components.DialBoard.SoParsing;
using Xunit;

namespace DrameNix.Tests.DialBoard
{
    public class SoParsingFarEndTests
    {
        // A far end whose channel and mic are not set yet counts as neither active nor mic on.
        [Fact]
        public void AFarEndWithNoChannelOrMicYetIsNeitherActiveNorMicOn()
        {
            var so = new SocketObject { Sessions = new[] { new Session { Unamef = "alice", Fname = "firm", Ch = "active", Mic = "on" }, new Session { Unamef = "bob", Fname = "other" } } };

            Assert.False(SoParsingServiceBase<IDialPadItem>.FarEndActive(so, "alice"));
            Assert.False(SoParsingServiceBase<IDialPadItem>.FarEndMicOn(so, "alice"));
        }
    }
}
