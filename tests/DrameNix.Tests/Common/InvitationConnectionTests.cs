using DrameNix.Common.Models.Groups;
using QuabeVia.Components.Community;
using Xunit;

namespace DrameNix.Tests.Common
{
    public class InvitationConnectionTests
    {
        // A shoutdown or ringdown to another firm is an external shout ring; an intercom is not.
        [Theory]
        [InlineData("sPK17", 7, 8, true)]
        [InlineData("sVC17", 7, 8, true)]
        [InlineData("sPK17", 7, 7, false)]
        [InlineData("iCM17", 7, 8, false)]
        public void ShoutAndRingConnectionsToAnotherFirmAreExternal(string refNum, long firmId, int farEndFirmId, bool external)
        {
            var invitation = new InvitationConnection(new Connection { C9RefNum = refNum, FirmId = firmId, FeFirmId = farEndFirmId });

            Assert.Equal(external, invitation.IsExternalShoutRing);
        }
    }
}
