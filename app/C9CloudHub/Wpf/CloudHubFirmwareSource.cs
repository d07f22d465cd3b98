/*
 * Describes one firmware package on disk: a version file plus hex images for a main CPU and an LCD
 * CPU. The constructor stores the paths, reads the version once from the first line of the version
 * file, and then builds the display name from that version. Availability is not cached and is
 * checked against the file system on each read.
 */
namespace C9CloudHub.Wpf
{
    using System;
    using System.IO;
    using System.Linq;
    using C9CloudHub.Contracts;

    public class CloudHubFirmwareSource : ICloudHubFirmwareSource
    {
        public CloudHubFirmwareSource(
            string key,
            string displayName,
            string packageVersion,
            string baseDirectory,
            string firmwareVersionFile,
            string mainCpuHexFile,
            string lcdCpuHexFile,
            bool isBundled)
        {
            this.Key = key;
            this.PackageVersion = packageVersion;
            this.BaseDirectory = baseDirectory;
            this.FirmwareVersionFile = firmwareVersionFile;
            this.MainCpuHexFile = mainCpuHexFile;
            this.LcdCpuHexFile = lcdCpuHexFile;
            this.IsBundled = isBundled;
            // This must run before GetDisplayName, which uses the version read here; a missing or
            // unreadable file leaves FirmwareVersion null.
            this.FirmwareVersion = ReadFirmwareVersion(firmwareVersionFile);
            this.DisplayName = GetDisplayName(displayName, isBundled, this.FirmwareVersion);
        }

        public string Key { get; }

        public string DisplayName { get; }

        public string PackageVersion { get; }

        public string FirmwareVersion { get; }

        public string BaseDirectory { get; }

        public string FirmwareVersionFile { get; }

        public string MainCpuHexFile { get; }

        public string LcdCpuHexFile { get; }

        public bool IsBundled { get; }

        /// <summary>
        /// This is re-evaluated on every access, so a file deleted after construction turns it
        /// false while FirmwareVersion keeps the value read earlier.
        /// </summary>
        public bool IsAvailable =>
            File.Exists(this.FirmwareVersionFile) &&
            File.Exists(this.MainCpuHexFile) &&
            File.Exists(this.LcdCpuHexFile);

        public override string ToString()
        {
            return this.DisplayName;
        }

        private static string ReadFirmwareVersion(string path)
        {
            try
            {
                // Only the trimmed first line counts, and an empty file yields null. Any exception
                // while reading also ends in null.
                return File.Exists(path) ? File.ReadLines(path).FirstOrDefault()?.Trim() : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string GetDisplayName(string displayName, bool isBundled, string firmwareVersion)
        {
            // Only bundled sources with a non-blank version get the suffix, so "Stock" with
            // version "2.1" becomes "Stock (2.1)".
            if (!isBundled || string.IsNullOrWhiteSpace(firmwareVersion))
            {
                return displayName;
            }

            return displayName + " (" + firmwareVersion + ")";
        }
    }
}
