/*
 * Configures the REST client for the portal API, named "portal" with content type "Portal", and
 * leaves authentication to the supplied authenticator.
 */
using C9Automation.Configuration;

namespace C9Automation.BackEndApis.PortalApi
{
    internal class PortalClient : RestClient
    {
        public PortalClient(EnvironmentConfig environmentConfig, IAuthenticator authenticator)
            : base(new ApiSettings(environmentConfig)
                {
                    ApiName = "portal",
                    C9ContentType = "Portal"
                }, authenticator)
        {
        }
    }
}
