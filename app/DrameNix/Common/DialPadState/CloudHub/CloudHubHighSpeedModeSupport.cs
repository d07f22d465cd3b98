/*
 * Decides whether a device firmware string meets the minimum version for high-speed mode. The
 * string is cut down to its first run of digits and dots, parsed as a Version, and compared
 * component by component against the minimum.
 */
using System;
using System.Text;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public static class CloudHubHighSpeedModeSupport
    {
        public const string MinimumSupportedFirmwareVersion = "0.0.37.2";
        private static readonly Version MinimumSupportedVersion = new Version(MinimumSupportedFirmwareVersion);

        public static bool IsSupported(string firmwareVersion)
        {
            return TryParseFirmwareVersion(firmwareVersion, out var version) && version >= MinimumSupportedVersion;
        }

        public static bool TryParseFirmwareVersion(string firmwareVersion, out Version version)
        {
            // The out value keeps this fallback whenever the method returns false before parsing.
            // A failed TryParse overwrites it with null.
            version = new Version("0.0.0.99");
            if (string.IsNullOrWhiteSpace(firmwareVersion))
            {
                return false;
            }

            var builder = new StringBuilder();
            var hasDigit = false;
            foreach (var character in firmwareVersion)
            {
                if (char.IsDigit(character))
                {
                    hasDigit = true;
                    builder.Append(character);
                    continue;
                }

                if (hasDigit && character == '.')
                {
                    builder.Append(character);
                    continue;
                }

                if (hasDigit)
                {
                    break;
                }
            }

            // Trimming turns "1.2." into "1.2". A single number such as "5" still fails, because
            // Version.TryParse needs at least two components.
            var normalizedVersion = builder.ToString().Trim('.');
            return !string.IsNullOrWhiteSpace(normalizedVersion) && Version.TryParse(normalizedVersion, out version);
        }
    }
}
