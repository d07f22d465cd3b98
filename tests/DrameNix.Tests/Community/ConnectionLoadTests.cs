/*
 * Runs ButtonConnectionManager.LoadAsync over fakes in which every source answers 200 with an
 * empty array: intercom connections, firm connections and TV audio. The load must still report
 * success.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using DrameNix.Contracts.Pagination;
using DrameNix.Tests.Components;
using DrariRia.Dto;
using QuabeVia.Components.RequestInvitation;
using Xunit;

namespace DrameNix.Tests.Community
{
    /// <summary>The connection manager's load over fakes of the REST, protobuf and cache services.</summary>
    public class ConnectionLoadTests
    {
        // A firm without TV audio connections gets an empty TV audio list; the other connections still load.
        [Fact]
        public async Task An_empty_tv_audio_list_loads_the_other_connections()
        {
            // GetAsync answers by the "cmd" entry of its first argument. "icmConnection" gets
            // intercom connections and any other command gets firm connections with groups; both
            // are empty.
            var rest = Fake.Of<IRestCallService>((name, args) => name != "GetAsync" ? null
                : ((Dictionary<string, string>)args[0])["cmd"] == "icmConnection"
                    ? Task.FromResult(new StatusResponse<IntercomConnectionDto> { Status = 200, Data = new IntercomConnectionDto[0] })
                    : Task.FromResult(new StatusResponse<FirmConnectionsWithGroups> { Status = 200, Data = new FirmConnectionsWithGroups[0] }));
            // TV audio comes through the protobuf service rather than REST, and here it is an
            // empty array.
            var protobuf = Fake.Of<IProtobufService>((name, _) => name == "GetAsync"
                ? Task.FromResult(new StatusResponse<NonMulticastTVAudioConnections> { Status = 200, Data = new NonMulticastTVAudioConnections[0] }) : null);
            // WhenAll is handed to the real Task.WhenAll so the separate loads run to completion.
            var tasks = Fake.Of<ITaskFactory>((name, args) => name == "WhenAll" ? Task.WhenAll((Task[])args[0]) : null);
            var users = Fake.Of<IUserInfoCacheService>((name, _) => name == "get_Value" ? new UserInfo { ButtonArr = new List<ButtonArr>() } : null);
            // No pages exist, so no button has a page to land on.
            var pages = Fake.Of<IPaginationService>((name, _) => name == "get_Pages" ? new IPage[0] : null);
            var manager = Fake.Build<ButtonConnectionManager>(rest, protobuf, tasks, users, pages);

            Assert.True(await manager.LoadAsync(false, null));
        }
    }
}
