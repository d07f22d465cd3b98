/*
 * REST client for the internal user service. The constructor derives service-specific settings and
 * an OAuth authenticator from the caller's settings, and AddTestUser posts a user through the
 * inherited Send.
 */
using System.Collections.Generic;
using System.Net.Http;
using C9Automation.BackEndApis.Domain.User;
using C9Automation.Configuration;

namespace C9Automation.BackEndApis.InternalUserService
{
    internal class InternalUserServiceClient : RestClient, IRestApiClient
    {
        public InternalUserServiceClient(ApiSettings apiSettings) : base(new ApiSettings(apiSettings)
            {
                ApiName = "internaluserservice",
                BlueGreen = GetBlueGreen(apiSettings),
                C9ContentType = "Portal"
            },
            new OAuthAuthenticator(ConfigurationService.GetOAuthCredentials(apiSettings.GetEnvironmentConfig(),
                "internaluserservice")))
        {
        }

        /// <summary>
        /// Static because it runs inside the base constructor call, before an instance exists. An
        /// explicit BlueGreen always wins. Otherwise Dev1 and Uat1 fall back to "aaa", NrvUat1,
        /// NrvUat2 and Demo to "jjj", and other environments keep null; for example, Demo with no
        /// BlueGreen yields "jjj".
        /// </summary>
        private static string GetBlueGreen(ApiSettings apiSettings)
        {
            switch (apiSettings.Environment)
            {
                case Configuration.Environment.Dev1:
                case Configuration.Environment.Uat1:
                    return apiSettings.BlueGreen ?? "aaa";
                case Configuration.Environment.NrvUat1:
                case Configuration.Environment.NrvUat2:
                case Configuration.Environment.Demo:
                    return apiSettings.BlueGreen ?? "jjj";
                default:
                    return apiSettings.BlueGreen;
            }
        }

        #region REST-calls
        /// <summary>
        /// Posts userDto as the body and passes the password to Send as a separate name/value pair.
        /// The result comes back as a dictionary, not as AddTestUserResponse.
        /// </summary>
        internal Dictionary<string, object> AddTestUser(UserDto userDto, string password)
        {
            return
                 Send<Dictionary<string, object>, UserDto>(HttpMethod.Post, "/internal/userService/v1/users",
new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("password", password)
                },
                userDto);
        }
        #endregion REST-calls
    }
}
