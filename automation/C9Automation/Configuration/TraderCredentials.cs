// Stands in for C9Automation.Configuration.TraderCredentials, which the parts name but do not hold: written from ConfigurationService.
namespace C9Automation.Configuration
{
    /// <summary>
    /// A trader login of one firm in one environment, bound from the TraderCredentials section.
    /// </summary>
    public class TraderCredentials
    {
        public Environment Environment { get; set; }

        public long FirmId { get; set; }
    }
}
