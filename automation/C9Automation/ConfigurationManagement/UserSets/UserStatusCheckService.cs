// Stands in for C9Automation.ConfigurationManagement.UserSets.UserStatusCheckService, which UserSetPool names but the parts
// do not hold: written from its caller. A user set is in use when the audit API's user presence (at the configured
// environment, with the firm's audit key) shows one of its users logged in, as BackEndService.IsAnyUserLoggedIn reads it.
using System;
using System.Collections.Generic;
using System.Linq;
using C9Automation.BackEndApis;
using C9Automation.BackEndApis.AuditApi;
using C9Automation.Configuration;

namespace C9Automation.ConfigurationManagement.UserSets
{
    public class UserStatusCheckService
    {
        private readonly AutomationEnvironmentService _automationEnvironmentService;

        public UserStatusCheckService(AutomationEnvironmentService automationEnvironmentService)
        {
            _automationEnvironmentService = automationEnvironmentService;
        }

        public bool IsUserSetInUse(PortalAuditApiKey apiKey, List<User> users)
        {
            var presence = new AuditApiClient(ConfigurationService.EnvironmentConfig, new ApiKeyPair(apiKey.ApiKey, apiKey.Secret)).GetTraderUserPresence();

            if (presence?.Users == null)
            {
                throw new Exception($"Could not get user presence for env {_automationEnvironmentService.ReadOnlyEnv}");
            }

            return presence.Users.Any(session => session.LoggedIn && users.Any(user => user.Username == session.Username));
        }
    }
}
