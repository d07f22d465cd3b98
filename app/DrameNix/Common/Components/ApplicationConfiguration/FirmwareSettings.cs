/*
 * Holds one firmware version string, which is null until it is assigned.
 */
namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class FirmwareSettings
    {
        public string OverrideFirmwareVersion { get; set; }
    }
}
