using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using C9CallTypes.Hoot;
using C9CallTypes.Hoot.AdvancedSettings;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using DrameNix.Tests.Components;
using Prism.Events;
using QuabeVia.Components.RequestInvitation;
using Xunit;

namespace DrameNix.Tests.Calls
{
    public class HootSettingsTests
    {
        // The settings of a hoot whose user list request answers with the given task.
        private static NonMultiCastHootSettings Settings(Task<StatusResponse<BtnInfo>> users)
        {
            var invitations = Fake.Of<IInvitationService>((n, a) => n == "GetButtonInformationAsync" ? users : null);
            var cloudHub = Fake.Of<ICloudHubService>((n, a) => n == "GetDevices" ? new List<ICloudHubDeviceController>() : null);
            var preferences = Fake.Of<IUserPreferenceCacheService>((n, a) => n == "get_General" ? new General() : null);
            var hoot = Fake.Build<NonMultiCastHootViewModel>(invitations, cloudHub, preferences, new EventAggregator());
            hoot.Button = new ButtonArr { C9RefNum = "h1" };
            return new NonMultiCastHootSettings(hoot, cloudHub, Fake.Of<ILogService>());
        }

        // Float switched on while the hoot's user list is still being requested can be saved once
        // the request has finished.
        [Fact]
        public async Task AFloatChangeMadeWhileTheUserListLoadsCanBeSaved()
        {
            var users = new TaskCompletionSource<StatusResponse<BtnInfo>>();
            var settings = Settings(users.Task);

            var setup = settings.Setup();
            settings.Float = true;
            users.SetResult(new StatusResponse<BtnInfo> { Status = 500 });
            await setup;

            Assert.True(settings.CanSave);
        }

        // A user list request that throws leaves the settings editable: a later Float change can
        // be saved.
        [Fact]
        public async Task AFloatChangeAfterTheUserListRequestThrowsCanBeSaved()
        {
            var users = new TaskCompletionSource<StatusResponse<BtnInfo>>();
            var settings = Settings(users.Task);

            var setup = settings.Setup();
            users.SetException(new HttpRequestException());
            await Assert.ThrowsAsync<HttpRequestException>(() => setup);
            settings.Float = true;

            Assert.True(settings.CanSave);
        }
    }
}
