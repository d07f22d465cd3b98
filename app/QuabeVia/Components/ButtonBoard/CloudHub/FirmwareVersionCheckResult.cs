/*
 * Holds the outcome of a firmware version check: device detection, failed version lookups, whether
 * an upgrade is needed, and both version strings.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class FirmwareVersionCheckResult
    {
        public bool DeviceDetected { get; set; }
        public bool CurrentVersionFailedToReturn { get; set; }
        public bool TargetVersionFailedToReturn { get; set; }
        public bool RequireUpgrade { get; set; }
        public string HardwareFirmwareVersion { get; set; }
        public string RequiredFirmwareVersion { get; set; }
    }
}
