/*
 * Builds the list of CloudHub firmware sources from files under a base directory and tracks which
 * one is selected. Refresh runs from the constructor and can be called again. It puts a bundled
 * source from the base directory first, adds a rollback source from a versioned subfolder only
 * when that source reports itself available, and then restores the earlier selection by key. The
 * stored selection is the matching instance from the current list, and reading it falls back to
 * the bundled source when nothing was chosen. Callers then read the target version from the
 * selected source's version file and get its two hex file paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using C9CloudHub.Contracts;
using C9Logging.Contracts;

namespace C9CloudHub.Wpf
{
    public class CloudHubFirmwareSourceProvider : ICloudHubFirmwareSourceProvider
    {
        /// <summary>
        /// Used as the rollback subfolder name, in the rollback source key and in the unavailable
        /// log message, so all three change together.
        /// </summary>
        public const string RollbackPackageVersion = "0.0.36.1-336";

        private const string RollbackDisplayName = "Rollback 0.0.36.1";
        private const string FirmwareVersionFileName = "fwversion.txt";
        private const string MainCpuHexFileName = "MainCpuFirmware.hex";
        private const string LcdCpuHexFileName = "LcdCpuFirmware.hex";
        private readonly ILogService _logService;
        private readonly string _baseDirectory;
        /// <summary>
        /// Refresh replaces this with a new list and never adds to an existing one.
        /// </summary>
        private IReadOnlyList<ICloudHubFirmwareSource> _firmwareSources = new List<ICloudHubFirmwareSource>();
        /// <summary>
        /// Null means no explicit choice, and the public getter then returns the bundled source.
        /// </summary>
        private ICloudHubFirmwareSource _selectedFirmwareSource;

        public CloudHubFirmwareSourceProvider(ILogService logService)
            : this(logService, AppDomain.CurrentDomain.BaseDirectory)
        {
        }

        public CloudHubFirmwareSourceProvider(ILogService logService, string baseDirectory)
        {
            _logService = logService;
            _baseDirectory = baseDirectory;
            // Refresh runs before any caller can read the list. On this first call both selections
            // are null, so the captured key is null, nothing matches it, and the selection becomes
            // the bundled source.
            Refresh();
        }

        public IReadOnlyList<ICloudHubFirmwareSource> FirmwareSources => _firmwareSources;
        public ICloudHubFirmwareSource BundledFirmwareSource { get; private set; }

        public ICloudHubFirmwareSource SelectedFirmwareSource
        {
            get => _selectedFirmwareSource ?? BundledFirmwareSource;
            set
            {
                // A null assignment is ignored and keeps the current selection.
                if (value == null)
                {
                    return;
                }

                // Matches by Key against the current list, so the stored object is the provider's
                // own instance. A key not in the list, such as the rollback key after its folder
                // disappeared, selects the bundled source instead.
                _selectedFirmwareSource = FirmwareSources.FirstOrDefault(source => source.Key == value.Key)
                    ?? BundledFirmwareSource;
            }
        }

        public void Refresh()
        {
            // The key is captured before BundledFirmwareSource is replaced, so the choice survives
            // the rebuild.
            var selectedKey = SelectedFirmwareSource?.Key;
            var sources = new List<ICloudHubFirmwareSource>();

            // The bundled source is listed even when it is unavailable, so the list is never empty
            // after Refresh.
            BundledFirmwareSource = CreateBundledSource();
            sources.Add(BundledFirmwareSource);

            var rollbackSource = CreateRollbackSource();
            if (rollbackSource?.IsAvailable == true)
            {
                sources.Add(rollbackSource);
            }
            else
            {
                _logService.Debug(
                    "CloudHub rollback firmware source is unavailable. PackageVersion=" + RollbackPackageVersion);
            }

            _firmwareSources = sources;
            // A rollback selection whose source is no longer listed falls back to the bundled
            // source.
            _selectedFirmwareSource = FirmwareSources.FirstOrDefault(source => source.Key == selectedKey)
                ?? BundledFirmwareSource;
        }

        public string GetRequiredFirmwareVersion()
        {
            var firmwareSource = SelectedFirmwareSource;
            // A missing source or a missing version file is logged as an error and yields null
            // rather than an exception.
            if (firmwareSource == null || !File.Exists(firmwareSource.FirmwareVersionFile))
            {
                _logService.Error(
                    "Can not find fwversion.txt for CloudHub firmware source [" +
                    (firmwareSource?.DisplayName ?? "None") + "]");
                return null;
            }

            try
            {
                // Only the first line is used, trimmed. An empty file makes First throw, which the
                // catch below turns into a logged error and a null result.
                var version = File.ReadLines(firmwareSource.FirmwareVersionFile).First().Trim();
                _logService.Info(
                    "Cloudhub target firmware version is " + version + " from " + firmwareSource.DisplayName);

                return version;
            }
            catch (Exception ex)
            {
                _logService.Error(
                    ex,
                    "Loading fwversion.txt failed for CloudHub firmware source [" + firmwareSource.DisplayName + "]");
                return null;
            }
        }

        public string GetMainCpuHexFile()
        {
            // The path is returned without checking that the file exists.
            return SelectedFirmwareSource?.MainCpuHexFile;
        }

        public string GetLcdCpuHexFile()
        {
            return SelectedFirmwareSource?.LcdCpuHexFile;
        }

        /// <summary>
        /// Main and LCD hex files sit directly in the base directory, while the version file may
        /// come from the directory above it (see GetBundledFirmwareVersionFile).
        /// </summary>
        private CloudHubFirmwareSource CreateBundledSource()
        {
            var firmwareVersionFile = GetBundledFirmwareVersionFile(_baseDirectory);
            var source = new CloudHubFirmwareSource(
                "bundled",
                "Bundled firmware",
                null,
                _baseDirectory,
                firmwareVersionFile,
                Path.Combine(_baseDirectory, MainCpuHexFileName),
                Path.Combine(_baseDirectory, LcdCpuHexFileName),
                true);

            // An incomplete bundled source is still returned and listed. Only an error is logged.
            if (!source.IsAvailable)
            {
                _logService.Error("Bundled CloudHub firmware files are incomplete. Directory=" + _baseDirectory);
            }

            return source;
        }

        private CloudHubFirmwareSource CreateRollbackSource()
        {
            // Example layout: baseDirectory/CloudHubFirmware/<RollbackPackageVersion>/, holding
            // fwversion.txt and both hex files.
            var firmwareDirectory = Path.Combine(_baseDirectory, "CloudHubFirmware", RollbackPackageVersion);
            return new CloudHubFirmwareSource(
                "cloudhubfirmware:" + RollbackPackageVersion,
                RollbackDisplayName,
                RollbackPackageVersion,
                firmwareDirectory,
                Path.Combine(firmwareDirectory, FirmwareVersionFileName),
                Path.Combine(firmwareDirectory, MainCpuHexFileName),
                Path.Combine(firmwareDirectory, LcdCpuHexFileName),
                false);
        }

        /// <summary>
        /// Takes the directory part of baseDirectory via Path.GetDirectoryName and uses
        /// fwversion.txt there when that file exists. Otherwise, including when there is no
        /// directory part, it returns fwversion.txt inside baseDirectory itself, whether or not
        /// that file exists.
        /// </summary>
        private static string GetBundledFirmwareVersionFile(string baseDirectory)
        {
            var parentDirectory = Path.GetDirectoryName(baseDirectory);
            var parentFirmwareVersionFile = !string.IsNullOrEmpty(parentDirectory)
                ? Path.Combine(parentDirectory, FirmwareVersionFileName)
                : null;

            if (!string.IsNullOrEmpty(parentFirmwareVersionFile) && File.Exists(parentFirmwareVersionFile))
            {
                return parentFirmwareVersionFile;
            }

            return Path.Combine(baseDirectory, FirmwareVersionFileName);
        }
    }
}
