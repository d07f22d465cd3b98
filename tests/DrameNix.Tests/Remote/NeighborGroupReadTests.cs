/*
 * Checks that a neighbor-group response whose upsert time is an epoch-millisecond number
 * deserializes under RestCallService's default settings into a StatusResponse of
 * DynamicNeighborUserGroupDto, nested users included.
 */
using System.Linq;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Models;
using Newtonsoft.Json;
using QuabeVia.Components.Neighbor;
using Xunit;

namespace DrameNix.Tests.Remote
{
    public class NeighborGroupReadTests
    {
        [Fact]
        public void ANeighborGroupWithItsEpochMillisecondUpsertTimeIsRead()
        {
            const string json = "{\"data\":[{\"groupName\":\"Desk\",\"documentUpsertIntoLocalESEpochMillis\":1765700000000," +
                                "\"users\":[{\"id\":3,\"userName\":\"ann\"}]}]}";

            // Only the user name is asserted, so the millisecond field passes as long as it does
            // not make deserialization throw.
            var groups = JsonConvert.DeserializeObject<StatusResponse<DynamicNeighborUserGroupDto>>(json,
                RestCallService.DefaultResultDeserializationSettings);

            Assert.Equal("ann", groups.Data.Single().Users.Single().UserName);
        }
    }
}
