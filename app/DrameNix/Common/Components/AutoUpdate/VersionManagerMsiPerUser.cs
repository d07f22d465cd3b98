/*
 * Downloads a per-user MSI installer for a requested version, then hands it to a separate updater
 * executable and exits the application. StartVersionManagement must succeed first: it checks
 * rights on the running folder, compares versions, copies the updater files into a temp folder and
 * downloads the installer, storing its path in _installerFullPath. LaunchAutoUpdater reads that
 * path and the same temp folder and starts the updater with the process id, the installer and a
 * relaunch command. It then shuts down unless the updater fails quickly. When no download is
 * needed, leftovers from earlier runs are deleted.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.FileDownload;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using C9Theme;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using QuabeVia.Components.Authentication.LoginServices;

namespace DrameNix.Common.Components.AutoUpdate
{
    public class VersionManagerMsiPerUser : VersionManagerBase
    {
        private readonly ISystemIOService _ioService;
        private readonly IFileDownloadService _fileDownloadService;
        private readonly IShellVisibilityService _shellVisibilityService;
        private readonly IEnvironmentService _environmentService;

        /// <summary>
        /// Set only from the download result in StartVersionManagement, so it stays null until a
        /// download succeeds, and LaunchAutoUpdater refuses to run without it.
        /// </summary>
        private string _installerFullPath;

        private const string InstallerFileName = "Cloud9InstallerPerUser.msi";
        private const string AutoUpdaterFolderName = "Cloud9Updater";
        private readonly string _restServer;

        /// <summary>
        /// Both paths are rebuilt from the temp path on every access, and ClearUpdateCache,
        /// SetupAutoUpdater and LaunchAutoUpdater all rely on these same locations.
        /// </summary>
        private string DefaultInstallerFullPath => _ioService.PathCombine(_ioService.PathGetTempPath(), InstallerFileName);
        private string AutoUpdaterPath => _ioService.PathCombine(_ioService.PathGetTempPath(), AutoUpdaterFolderName);


        public VersionManagerMsiPerUser(
            ILogService logService,
            ISystemIOService ioService,
            IAssemblyService assemblyService,
            IFileDownloadService fileDownloadService,
            IUserInfoCacheService userInfoCacheService,
            IShellVisibilityService shellVisibilityService,
            IEnvironmentService environmentService,
            string restServer)
            : base(logService, assemblyService, userInfoCacheService)
        {
            _ioService = ioService;
            _fileDownloadService = fileDownloadService;
            _shellVisibilityService = shellVisibilityService;
            _environmentService = environmentService;
            _restServer = restServer;
        }

        public override async Task<bool> StartVersionManagement(string version, IProgress<DownloadProgress> progress = null)
        {
            // Prevent crash when clicking an outdated notification from previous package
            if (version == null)
            {
                LogService.Warn($"{nameof(StartVersionManagement)} called with no version parameter. If this comes from the Management Console, only Squirrel update supporter that");
                return false;
            }

            // Runs before the version check, so a folder without create, read and delete rights
            // ends the process without touching the update cache.
            if (!HasWritePermissionToRunningFolder())
            {
                return false;
            }

            // Only NoDownload stops here, so a Downgrade result still downloads the older target
            // version.
            if (CompareVersions(version) == UpdateMode.NoDownload)
            {
                // Removes an installer and updater copy left by an earlier run whenever no update
                // is needed, including when the version string is unparsable.
                ClearUpdateCache();
                return false;
            }

            if (!SetupAutoUpdater())
            {
                return false;
            }

            LogService.Info($"MSI per user updating");

            var downloadUri = GetDownloadUri(version);

            LogService.Info("Starting download from uri=" + downloadUri);

            var downloadedPath = await _fileDownloadService.DownloadAsyncWithLowPriority(downloadUri, DefaultInstallerFullPath, progress);
            _installerFullPath = downloadedPath;

            if (_installerFullPath == null)
            {
                LogService.Warn("Updater installer download failed");
                return false;
            }

            LogService.Info("Updater installer download completed successfully");

            return true;
        }

        /// <summary>
        /// Best effort: any exception is logged and swallowed, so a locked file never turns a
        /// no-update result into a failure.
        /// </summary>
        private void ClearUpdateCache()
        {
            try
            {
                if (_ioService.FileExists(DefaultInstallerFullPath))
                {
                    _ioService.FileDelete(DefaultInstallerFullPath);
                }

                if (_ioService.DirectoryExists(AutoUpdaterPath))
                {
                    _ioService.DeleteDirectory(AutoUpdaterPath, true);
                }
            }
            catch (Exception e)
            {
                LogService.Warn(e);
            }
        }

        /// <summary>
        /// Copies into the temp updater folder every file in the running assembly's folder whose
        /// path contains one of the updater or theme names, overwriting older copies, and then
        /// confirms that the executable is present. Any exception while creating or copying returns
        /// false.
        /// </summary>
        private bool SetupAutoUpdater()
        {
            try
            {
                _ioService.CreateDirectory(AutoUpdaterPath);
                var currentDirectory = _ioService.PathGetDirectoryName(AssemblyService.GetLocation());
                foreach (var file in _ioService.DirectoryGetFiles(currentDirectory).Where(x => x.Contains("AutoUpdater.Wpf.") || x.Contains("AutoUpdater.Core.dll") || x.Contains("C9Theme.dll")))
                {
                    _ioService.FileCopy(file, _ioService.PathCombine(AutoUpdaterPath, _ioService.PathGetFileName(file)), overwrite: true);
                }
            }
            catch (Exception e)
            {
                LogService.Warn(e);
                return false;
            }

            // The executable can be missing without any exception if no matching file existed in
            // the running folder.
            var updaterExecutablePath = _ioService.PathCombine(AutoUpdaterPath, "AutoUpdater.Wpf.exe");

            if (!_ioService.FileExists(updaterExecutablePath))
            {
                LogService.Warn("Auto update failed: Updater executable not found at " + updaterExecutablePath);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The QA environment uses a separate QA folder and every other environment uses the
        /// default one, with the version inserted into the file name.
        /// </summary>
        private string GetDownloadUri(string version)
        {
            return _environmentService.Environment == Env.Qa 
                ? "https://deploy.example/quabevia/QA/C9Installer-PerUser-" + version + ".msi"
                : "https://deploy.example/quabevia/C9Installer-PerUser-" + version + ".msi";
        }

        public override bool LaunchAutoUpdater()
        {
            // Covers both a call made before any successful StartVersionManagement and an
            // installer removed from disk after the download.
            if (string.IsNullOrEmpty(_installerFullPath) || !_ioService.FileExists(_installerFullPath))
            {
                LogService.Warn("Auto update failed: Installer MSI not found at " + _installerFullPath);
                return false;
            }

            var updaterExecutablePath = _ioService.PathCombine(AutoUpdaterPath, "AutoUpdater.Wpf.exe");
            if (!_ioService.FileExists(updaterExecutablePath))
            {
                LogService.Warn("Auto update failed: Updater executable not found at " + updaterExecutablePath);
                return false;
            }

            using var process = Process.GetCurrentProcess();
            var currentPid = process.Id;

            var executablePath = AssemblyService.GetLocation();

            // With pid 4120 this gives --pid-to-wait 4120 --msi-path "<installer>" --relaunch-path
            // "<exe> -r <server> -s:<token>". The whole relaunch command is quoted as one
            // argument, and a missing token leaves "-s:" empty.
            var arguments =
                $"--pid-to-wait {currentPid} " +
                "--msi-path \"" + _installerFullPath + "\" " +
                "--relaunch-path \"" + executablePath + " -r " + _restServer + " -s:" + UserInfoCacheService.Value?.LoginInfo?.SsoToken + "\" ";

            var processStartInfo = new ProcessStartInfo
            {
                FileName = updaterExecutablePath,
                Arguments = arguments,
                WorkingDirectory = AutoUpdaterPath
            };

            try
            {
                // Masks the token by replacing the exact " -s:<token>\"" fragment built above, so
                // the two string builds must stay identical for the masking to match.
                var loggedArguments = arguments.Replace(" -s:" + UserInfoCacheService.Value?.LoginInfo?.SsoToken + "\"", " -s:***\"");
                LogService.Info("Starting auto updater: " + updaterExecutablePath + " with args: " + loggedArguments);
                using var autoUpdaterProcess = Process.Start(processStartInfo);

                // Waits at most one second. If the updater has already exited with a non-zero
                // code, the application keeps running. If it is still running, exited with zero,
                // or Process.Start returned null, shutdown proceeds.
                if (autoUpdaterProcess?.WaitForExit(1000) == true)
                {
                    if (autoUpdaterProcess.ExitCode != 0)
                    {
                        LogService.Warn($"Auto update failed: AutoUpdater exited with code {autoUpdaterProcess.ExitCode}. Not shutting down current application");
                        return false;
                    }
                }

                LogService.Info("Handing off to AutoUpdater. Shutting down current application");
                _shellVisibilityService.ExitApplicationAsync(ExitFrom.UpdateApplication);
            }
            catch (Exception e)
            {
                LogService.Warn(e);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Probes the application base directory by creating an empty file, opening it exclusively
        /// for reading and deleting it. Any step that throws logs which right is missing and
        /// returns false.
        /// </summary>
        private bool HasWritePermissionToRunningFolder()
        {
            var folderPath = AppDomain.CurrentDomain.BaseDirectory;
            var filePath = _ioService.PathCombine(folderPath, "c9update.temp");
            
            try
            {
                using (_ioService.FileCreate(filePath))
                {
                }

            }
            catch (Exception e)
            {
                LogService.Warn(e, "The user does not have write permission to running folder");
                return false;
            }

            try
            {
                using (_ioService.FileOpen(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                }

            }
            catch (Exception e)
            {
                LogService.Warn(e, "The user has write permission to running folder, but not read permission");
                return false;
            }

            try
            {
                _ioService.FileDelete(filePath);
            }
            catch (Exception e)
            {
                LogService.Warn(e, "The user has read and write permission to running folder, but not delete permission");
                return false;
            }

            return true;
        }
    }
}
