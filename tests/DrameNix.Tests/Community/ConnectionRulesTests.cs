/*
 * Builds ConnectionViewModel from a Connection and checks the values read from the reference
 * number's prefix and from the firm and group ids of both ends.
 */
using DrameNix.Common.Models.Groups;
using MineTra.Contracts;
using QuabeVia.Components.Community;
using Xunit;

namespace DrameNix.Tests.Community
{
    // A connection of the community lists, read from its reference number and its two ends.
    public class ConnectionRulesTests
    {
        /// <summary>
        /// Groups default to 1 and 2, so the two ends differ unless a test gives them.
        /// </summary>
        private static ConnectionViewModel Connection(string c9RefNum, long firm, int feFirm, int group = 1, int feGroup = 2) =>
            new ConnectionViewModel(new Connection { C9RefNum = c9RefNum, ButtonLabel = "Desk", FirmId = firm, FeFirmId = feFirm, GroupId = group, FeGroupId = feGroup });

        [Theory]
        [InlineData("hoot-1", 7, 8, true)]    // a hoot to another firm
        [InlineData("hoot-1", 7, 7, false)]
        [InlineData("sPK-1", 7, 8, false)]    // only hoots count
        public void AHootToAnotherFirmIsAnExternalShoutRing(string c9RefNum, long firm, int feFirm, bool external)
        {
            // Only a hoot whose FirmId differs from FeFirmId is an external shout ring; a shout to
            // another firm is not.
            Assert.Equal(external, Connection(c9RefNum, firm, feFirm).IsExternalShoutRing);
        }

        [Fact]
        public void TheCallTypeAndEndsDecideWhatTheListShows()
        {
            var intercom = Connection("iCM-1", 7, 7, group: 3, feGroup: 3);
            var shout = Connection("sPK-1", 7, 7);

            Assert.Equal((CallType?)CallType.Intercom, intercom.CallType);
            // An intercom with the same firm and group at both ends is internal and hides the
            // far-end group. The shout, with groups 1 and 2, is not internal and shows it.
            Assert.True(intercom.IsIntercom && intercom.IsInternal && !intercom.ShowFarendGroup);
            Assert.True(!shout.IsInternal && shout.ShowFarendGroup);
            // A reference number without a known prefix gives no call type.
            Assert.Null(Connection("unknown", 7, 7).CallType);
        }
    }
}
