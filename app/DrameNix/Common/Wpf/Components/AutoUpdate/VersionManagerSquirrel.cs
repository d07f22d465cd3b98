/*
 * Checks a Squirrel release feed, or one version's feed folder, for an update, downloads and
 * applies it, and registers a per-user URL protocol pointing at the installed app folder.
 * StartVersionManagement drives each run: it builds the feed URI, recreates the UpdateManager held
 * in a field, picks an update mode, clears cached packages before a downgrade, and downloads
 * through that same manager. The download step writes the registry command that
 * GetSquirrelLaunchPath reads back, so LaunchAutoUpdater can restart into the new folder. Progress
 * goes to an optional IProgress, with bytes used as percent out of 100.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Components.AutoUpdate;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.FileDownload;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Contracts;
using C9Theme;
using Microsoft.Win32;
using Squirrel;

namespace DrameNix.Common.Wpf.Components.AutoUpdate
{
    /// <summary>
    /// This service runs in an idle thread in the background to check for new software updates.
    /// </summary>
    public sealed class VersionManagerSquirrel : VersionManagerBase
    {
        private readonly ISystemService _systemService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IEnvironmentService _environmentService;
        /// <summary>
        /// Replaced on every StartVersionManagement call and disposed with this object; the private
        /// helpers use whichever instance the last call created.
        /// </summary>
        private UpdateManager _squirrelUpdateManager;

        private bool _disposed;

        public VersionManagerSquirrel(
            ILogService logService,
            ISystemService systemService,
            IAssemblyService assemblyService,
            IUserInfoCacheService userInfoCacheService,
            IAppSettingsService appSettingsService,
            IEnvironmentService environmentService) : base(logService, assemblyService, userInfoCacheService)
        {
            _systemService = systemService;
            _appSettingsService = appSettingsService;
            _environmentService = environmentService;
        }

        /// <summary>
        /// Returns true only when a download is needed, any downgrade cleanup worked and
        /// PerformUpdate succeeded; the &amp;&amp; chain runs PerformUpdate only after both earlier
        /// checks pass. Without a version the feed decides whether to upgrade; with one,
        /// CompareVersions decides. URI and manager failures are rethrown by their helpers and end
        /// here as a logged false.
        /// </summary>
        public override async Task<bool> StartVersionManagement(string version, IProgress<DownloadProgress> progress = null)
        {
            try
            {
                (string squirrelUri, bool isBaseUri) = GetSquirrelUri(version);
                InitializeUpdateManager(squirrelUri);

                var updateMode = isBaseUri ? RunSquirrelUpdateCheck(squirrelUri, progress) : CompareVersions(version);

                LogService.Info($"Squirrel updateMode={updateMode}");

                // Have to clean up nupkg files in case of downgrade, otherwise squirrel will update to latest anyway
                bool cleanedUpNupkgFiles = updateMode != UpdateMode.Downgrade || DeleteNupkgFiles();

                return updateMode != UpdateMode.NoDownload && 
                       cleanedUpNupkgFiles && 
                       await PerformUpdate(version, progress, squirrelUri);
            }
            catch (Exception ex)
            {
                LogService.Warn(ex, "Error occurred during version management");
                return false;
            }
        }

        /// <summary>
        /// Returns the feed URI and whether it is the configured base. A blank version keeps the
        /// base; otherwise the relative path starts with a slash, so it replaces any path in the
        /// base and keeps only scheme, host and port. For version "1.2.3" the path becomes
        /// "/quabevia/1.2.3/", or "/quabevia/QA/1.2.3/" in QA. A blank setting or malformed base
        /// throws, is logged and rethrown.
        /// </summary>
        private (string, bool) GetSquirrelUri(string version)
        {
            try
            {
                var squirrelBaseUri = _appSettingsService.Get(StringAppSetting.AutoUpdateUri);
                if (string.IsNullOrWhiteSpace(squirrelBaseUri))
                {
                    throw new ConfigurationErrorsException($"Invalid AutoUpdateUri {squirrelBaseUri}");
                }

                if (string.IsNullOrWhiteSpace(version))
                {
                    return (squirrelBaseUri, true);
                }

                string squirrelVersionUri;
                if (_environmentService.Environment == Env.Qa)
                {
                    squirrelVersionUri = new Uri(new Uri(squirrelBaseUri), $"/quabevia/QA/{version}/").ToString();
                }
                else
                {
                    squirrelVersionUri = new Uri(new Uri(squirrelBaseUri), $"/quabevia/{version}/").ToString();
                }
                
                return (squirrelVersionUri, false);
            }
            catch (Exception ex)
            {
                LogService.Warn(ex, "Error occurred when creating squirrelUri");
                throw;
            }
        }

        /// <summary>
        /// Disposing first keeps repeated runs from leaving earlier managers alive; the null
        /// arguments fill the remaining optional constructor parameters.
        /// </summary>
        private void InitializeUpdateManager(string squirrelUri)
        {
            // Dispose the previous UpdateManager if it exists
            _squirrelUpdateManager?.Dispose();
            try
            {
                _squirrelUpdateManager = new UpdateManager(
                    squirrelUri,
                    null, null, null);
            }
            catch (Exception ex)
            {
                LogService.Warn(ex, "Error occurred during update manager initialization");
                throw;
            }
        }

        /// <summary>
        /// Downloads and applies the release, then refreshes the desktop shortcut for DrameNix.exe
        /// through the same manager. Any failure, including in the shortcut step, is logged and
        /// returns false instead of throwing.
        /// </summary>
        private async Task<bool> PerformUpdate(string version, IProgress<DownloadProgress> progress, string squirrelUri)
        {
            try
            {
                LogService.Info($"Starting download from uri={squirrelUri}");
                await DownloadSquirrel(version, progress);
                _squirrelUpdateManager.CreateShortcutsForExecutable("DrameNix.exe", ShortcutLocation.Desktop, true, null);
                LogService.Info("Download completed successfully");
                return true;
            }
            catch (Exception ex)
            {
                LogService.Error(ex, $"Error occurred during update of QuabeVia version={version}");
                return false;
            }
        }

        /// <summary>
        /// Deletes the *.nupkg files in the packages folder one level above the working directory,
        /// skipping names IsValidPath rejects. A missing folder counts as success; an I/O error
        /// returns false, which stops the update in StartVersionManagement.
        /// </summary>
        private bool DeleteNupkgFiles()
        {
            try
            {
                string packagesDirectory = Path.GetFullPath(Path.Combine(_systemService.GetWorkingDirectory(), @"..\packages"));
                if (!Directory.Exists(packagesDirectory))
                {
                    return true;
                }

                DirectoryInfo dir = new DirectoryInfo(packagesDirectory);
                foreach (FileInfo file in dir.GetFiles("*.nupkg"))
                {
                    if (!_systemService.IsValidPath(file.Name))
                    {
                        continue;
                    }

                    file.Delete();
                }

                return true;
            }
            catch (Exception ex)
            {
                LogService.Warn(ex, "failed to delete nupkg files for auto update, auto update will be stoped");
                return false;
            }
        }

        /// <summary>
        /// Blocks on the check with Wait, so it runs synchronously on the caller's thread. Any
        /// release to apply means Upgrade, none means NoDownload. A failed check also gives
        /// NoDownload, after setting BytesReceived to TotalBytesToReceive so the listener sees
        /// progress as complete.
        /// </summary>
        private UpdateMode RunSquirrelUpdateCheck(string squirrelUri, IProgress<DownloadProgress> progress)
        {
            var downloadProgress = new DownloadProgress();
            UpdateProgressMessage(downloadProgress, progress, "Checking for QuabeVia version update.");
            try
            {
                LogService.Info($"Checking QuabeVia version from uri={squirrelUri}");
                var updateCheckTask = _squirrelUpdateManager.CheckForUpdate();
                updateCheckTask.Wait();
                var updateInfo = updateCheckTask.Result;

                if (updateInfo.ReleasesToApply.Any())
                {
                    // The installed version is read with ?. so a missing installed entry logs as
                    // empty.
                    string logUpdateAttempt =
                        $"Attempting to update QuabeVia version oldVersion={updateInfo.CurrentlyInstalledVersion?.Version} newVersion={updateInfo.FutureReleaseEntry.Version}.";
                    LogService.Info(logUpdateAttempt);
                    UpdateProgressMessage(downloadProgress, progress, logUpdateAttempt);
                    return UpdateMode.Upgrade;
                }

                LogService.Info($"QuabeVia is up to date");
                UpdateProgressMessage(downloadProgress, progress, "QuabeVia is up to date");
                return UpdateMode.NoDownload;
            }
            catch (Exception ex)
            {
                LogService.Error(ex, "Error during version check");
                downloadProgress.BytesReceived = downloadProgress.TotalBytesToReceive;
                progress?.Report(downloadProgress);
                return UpdateMode.NoDownload;
            }
        }

        /// <summary>
        /// The same DownloadProgress instance is reported each time, only with a new message.
        /// </summary>
        private static void UpdateProgressMessage(DownloadProgress downloadProgress, IProgress<DownloadProgress> progress, string message)
        {
            downloadProgress.Message = message;
            progress?.Report(downloadProgress);
        }

        /// <summary>
        /// Uses 100 as the total so BytesReceived carries a percentage. The callback forwards only
        /// values above the last one sent: callbacks 10, 10, 5, 30 report 10 and 30. After
        /// UpdateApp returns, 100 is reported even if the callback never reached it.
        /// </summary>
        private async Task DownloadSquirrel(string version, IProgress<DownloadProgress> progress)
        {
            var downloadProgress = new DownloadProgress { TotalBytesToReceive = 100 };
            int progressPercentage = 0;
            var releaseEntry = await _squirrelUpdateManager.UpdateApp(percentage =>
            {
                if (percentage > progressPercentage)
                {
                    progressPercentage = percentage;
                    downloadProgress.BytesReceived = percentage;
                    progress?.Report(downloadProgress);
                }
            });

            downloadProgress.BytesReceived = downloadProgress.TotalBytesToReceive;
            progress?.Report(downloadProgress);

            // Without a version, the returned release's version is used; if both are missing, null
            // reaches new Version, which throws and is only logged.
            UpdateRegistry(string.IsNullOrWhiteSpace(version) ? releaseEntry?.Version?.ToString() : version);
        }

        /// <summary>
        /// This will remap link to app folder of latest version if found (can occur during a squirrel update)
        /// Can occur when user trying to launch while auto update is running. This being excute by the auto update.
        /// </summary>
        private void UpdateRegistry(string v)
        {
            try
            {
                // Null or malformed strings throw here; the catch only logs, so no keys are
                // written.
                var version = new Version(v);
                var workingDirectory = Path.GetDirectoryName(AssemblyService.GetLocation());
                if (workingDirectory == null)
                {
                    return;
                }

                var workingDirectoryInfo = new DirectoryInfo(workingDirectory);
                if (workingDirectoryInfo.Parent == null)
                {
                    return;
                }

                var parentName = workingDirectoryInfo.Parent.FullName;
                var folderNameMajorMinorBuild = $"{version.Major}.{version.Minor}.{version.Build}";
                var folderNameMajorMinorBuildRevision = $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
                var folderMajorMinorBuild = "app-" + folderNameMajorMinorBuild;
                var folderMajorMinorBuildRevision = "app-" + folderNameMajorMinorBuildRevision;
                var appPathMajorMinorBuild = Path.Combine(parentName, folderMajorMinorBuild);
                var appPathMajorMinorBuildRevision = Path.Combine(parentName, folderMajorMinorBuildRevision);

                string path = null;

                if (Directory.Exists(appPathMajorMinorBuildRevision))
                {
                    path = appPathMajorMinorBuildRevision;
                }
                else if (Directory.Exists(appPathMajorMinorBuild))
                {
                    path = appPathMajorMinorBuild;
                }

                // With no matching folder, existing keys stay as they were.
                if (path == null)
                {
                    return;
                }

                // Register the app URI to allow browser launch
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Classes\quabevia", "URL Protocol", "quabevia", RegistryValueKind.String);

                // Register the launch path
                string value = path + "\\DrameNix.exe --%1";
                // A null value name sets the key's default value; GetSquirrelLaunchPath strips
                // this " --%1" suffix, so both must keep the same format.
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Classes\quabevia\shell\open\command", null, value, RegistryValueKind.String);
            }
            catch (Exception ex)
            {
                LogService.Error(ex, "Failed to create Squirrel Registry Keys");
            }
        }

        /// <summary>
        /// Restarts through the static Squirrel helper. With a registry path and a cached SSO token
        /// it starts that executable with a "-s:" token argument; otherwise it restarts with no
        /// arguments. Returns true either way.
        /// </summary>
        public override bool LaunchAutoUpdater()
        {
            string launchPath = GetSquirrelLaunchPath();
            if (launchPath == null || UserInfoCacheService.Value?.LoginInfo?.SsoToken == null)
            {
                UpdateManager.RestartApp();
            }
            else
            {
                UpdateManager.RestartApp(launchPath, $"-s:{UserInfoCacheService.Value?.LoginInfo.SsoToken}");
            }

            return true;
        }

        /// <summary>
        /// Reads the command key's default value and removes " --%1"; returns null when the key or
        /// value is missing or reading fails.
        /// </summary>
        private string GetSquirrelLaunchPath()
        {
            // Get the app path from registry key point at the squirrel app folder
            // Setup the Registry in UpdateRegistry()
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\\Classes\\quabevia\\shell\\open\\command"))
                {
                    return ((string)key?.GetValue(""))?.Replace(" --%1", "");
                }
            }
            catch
            {
                LogService.Warn("It was not possible to get the Squirrel path.");
                return null;
            }
        }

        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag makes repeat calls return at once; the finalizer passes false, which returns
        /// without touching the manager or base.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_disposed || !disposing)
            {
                return;
            }
            
            _disposed = true;
            
            _squirrelUpdateManager?.Dispose();
            base.Dispose();
        }

        ~VersionManagerSquirrel()
        {
            Dispose(false);
        }
    }
}
