/*
 * Declares a settable pairing of a virtual device with a version string.
 */
using C9CloudHub.Contracts.Device;
using System;

namespace C9CloudHub.Contracts
{
    public interface ICloudHubVersion
    {
        VirtualDevice Device { get; set; }
        string Version { get; set; }
    }
}
