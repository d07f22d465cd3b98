/*
 * Pairs a virtual device with a version string.
 */
namespace DrameNix.Common.DialPadState.CloudHub {
    public interface ICloudHubVersion {
        VirtualDevice Device { get; set; }
        string Version { get; set; }
    }
}
