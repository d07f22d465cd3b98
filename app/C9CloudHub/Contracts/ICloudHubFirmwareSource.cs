/*
 * Declares firmware sources described by key, names, versions, directory and two hex file paths,
 * with bundled and available flags. A provider lists the sources, exposes the bundled one and a
 * settable selected one, and can refresh. It also returns the required firmware version and both
 * hex file paths.
 */
using System.Collections.Generic;

namespace C9CloudHub.Contracts
{
    public interface ICloudHubFirmwareSource
    {
        string Key { get; }
        string DisplayName { get; }
        string PackageVersion { get; }
        string FirmwareVersion { get; }
        string BaseDirectory { get; }
        string FirmwareVersionFile { get; }
        string MainCpuHexFile { get; }
        string LcdCpuHexFile { get; }
        bool IsBundled { get; }
        bool IsAvailable { get; }
    }

    public interface ICloudHubFirmwareSourceProvider
    {
        IReadOnlyList<ICloudHubFirmwareSource> FirmwareSources { get; }
        ICloudHubFirmwareSource BundledFirmwareSource { get; }
        /// <summary>
        /// Only the selected source is settable; the list and bundled source are read-only.
        /// </summary>
        ICloudHubFirmwareSource SelectedFirmwareSource { get; set; }

        void Refresh();
        string GetRequiredFirmwareVersion();
        string GetMainCpuHexFile();
        string GetLcdCpuHexFile();
    }
}
