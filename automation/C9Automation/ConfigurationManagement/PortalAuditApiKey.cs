/*
 * Holds an API key and secret for one firm in one environment, bound from the ApiKeys config
 * section.
 */
namespace C9Automation.ConfigurationManagement
{
    public class PortalAuditApiKey
    {
        public int FirmId { get; set; }
        public AutomationEnvironment AutomationEnvironmentEnum { get; set; }
        public string ApiKey { get; set; }
        public string Secret { get; set; }
    }
}
