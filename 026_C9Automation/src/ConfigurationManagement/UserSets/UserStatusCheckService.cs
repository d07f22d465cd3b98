// Stands in for C9Automation.ConfigurationManagement.UserSets.UserStatusCheckService, which UserSetPool names but the parts
// do not hold: written from its caller. A user set is in use when the audit API's user presence shows one of its users
// logged in, as BackEndService.IsAnyUserLoggedIn reads it.
using System;
using System.Collections.Generic;
using System.Linq;
using C9Automation.BackEndApis;
using C9Automation.BackEndApis.AuditApi;
using C9Automation.Configuration;
using Environment = C9Automation.Configuration.Environment;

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
            var environment = (Environment)Enum.Parse(typeof(Environment), _automationEnvironmentService.ReadOnlyEnv.ToString());
            var presence = new AuditApiClient(new EnvironmentConfig { Environment = environment }, new ApiKeyPair(apiKey.ApiKey, apiKey.Secret)).GetTraderUserPresence();

            if (presence?.Users == null)
            {
                throw new Exception($"Could not get user presence for env {environment}");
            }

            return presence.Users.Any(session => session.LoggedIn && users.Any(user => user.Username == session.Username));
        }
    }
}
