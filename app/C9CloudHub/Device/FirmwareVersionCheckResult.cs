/*
 * Holds the outcome of a firmware version check: whether the device answered, which version reads
 * failed, whether an upgrade is needed, and both version strings.
 */
namespace C9CloudHub.Device
{
	public class FirmwareVersionCheckResult
	{
		public bool DeviceDetected { get; set; }
		public bool CurrentVersionFailedToReturn { get; set; }
		public bool TargetVersionFailedToReturn { get; set; }
		public bool RequireUpgrade { get; set; }
		public string FirmwareSignalFailureMessage { get; set; }
		public string HardwareFirmwareVersion { get; set; }
		public string RequiredFirmwareVersion { get; set; }
	}
}
