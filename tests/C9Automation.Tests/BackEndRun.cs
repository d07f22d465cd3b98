using System;
using System.IO;
using System.Linq;
using C9Automation.BackEndApis;
using C9Automation.BackEndApis.Domain.User;
using C9Automation.BackEndApis.InternalUserService;
using C9Automation.BackEndApis.ManagementApi;
using C9Automation.BackEndApis.ManagementApi.Domain.User;
using C9Automation.Configuration;
using Microsoft.AspNetCore.Builder;

// The library's HTTP client cache is a plain dictionary that its own runs fill one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace C9AutomationTests
{
    /// <summary>
    /// The back end's replacement on a free loopback port, and the library's clients pointed at it
    /// through EnvironmentConfig.BaseUrl; keys and credentials come from c9.automation.config.json.
    /// </summary>
    internal sealed class BackEndRun : IDisposable
    {
        private readonly WebApplication _app;

        public BackEndRun()
        {
            var config = Path.Combine(AppContext.BaseDirectory, "c9.automation.config.json");
            _app = C9Automation.BackEnd.Program.Create("--urls", "http://127.0.0.1:0", "--ConfigFile", config);
            _app.StartAsync().GetAwaiter().GetResult();
            Config = new EnvironmentConfig { Environment = C9Automation.Configuration.Environment.Dev1, BaseUrl = _app.Urls.First() };
        }

        public EnvironmentConfig Config { get; }

        public ManagementApiClient Management(string secret = null) => new ManagementApiClient(Config,
            secret == null ? ConfigurationService.GetApiKeyPair(Config, "managementapi", 7) : new ApiKeyPair("management-tests", secret));

        public int NewUser(string userName) => Management().NewUserV11(new ManagementCreateUserDto
        {
            UserName = userName,
            PersonalSettings = new PersonalSettingsDto { FirstName = "Ann", LastName = userName, FirmId = 7 }
        }).UserId.Value;

        /// <summary>
        /// The portal user of the configuration, made through the internal user service.
        /// </summary>
        public int AddPortalUser()
        {
            var user = new UserDto { UserName = "portal.admin", FirstName = "Pat", LastName = "Admin", Email = "pat@example.org", FirmId = 7 };
            return Convert.ToInt32(new InternalUserServiceClient(new ApiSettings(Config)).AddTestUser(user, "portal-password")["userId"]);
        }

        public void Dispose() => _app.StopAsync().GetAwaiter().GetResult();
    }
}
