// Stands in for C9Automation.Configuration.PortalCredentials, which the parts name but do not hold: written from ConfigurationService and PortalAuthenticator.
namespace C9Automation.Configuration
{
    /// <summary>
    /// One portal login per environment, bound from the PortalCredentials section.
    /// </summary>
    public class PortalCredentials
    {
        public Environment Environment { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
