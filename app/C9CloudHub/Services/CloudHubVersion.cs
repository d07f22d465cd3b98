/*
 * Settable pair of a virtual device and its version string, with no validation.
 */
namespace C9CloudHub.Services
{
    using Contracts;

    public class CloudHubVersion : ICloudHubVersion
    {
        public VirtualDevice Device { get; set; }
        public string Version { get; set; }
    }
}
