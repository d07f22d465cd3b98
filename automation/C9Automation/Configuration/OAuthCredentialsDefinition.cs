/*
 * Binds one entry of the OAuthCredentials section; GetOAuthCredentials matches it on ApiName and
 * Environment and copies its slot, region and port into the token endpoint settings.
 */
namespace C9Automation.Configuration
{
    /// <summary>
    /// Per environment, per API settings.
    /// </summary>
    public class OAuthCredentialsDefinition
    {
        public string ApiName { get; set; }

        public Environment Environment { get; set; }

        public string BlueGreen { get; set; }

        public Region? Region { get; set; }

        public int Port { get; set; }

        public string Id { get; set; }

        public string Secret { get; set; }

        public string Scope { get; set; }
    }
}
