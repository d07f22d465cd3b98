/*
 * Checks a Squirrel release feed, downloads an upgrade or downgrade, and offers a restart.
 * StartVersionManagement runs synchronously. It builds the feed URI from configuration and an
 * optional version, creates a new UpdateManager, and decides the mode either by asking the feed or
 * by comparing the running assembly's version locally. A downgrade first clears cached packages;
 * the download then updates the URL protocol registry entry and publishes a restart dialog.
 * Closing that dialog positively, caught by the subscription made in the constructor, restarts the
 * app. The bindable properties report progress to views, and IsUpdateRunning also blocks
 * overlapping runs.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Events;
using DrameNix.Contracts;
using Prism.Events;
using Prism.Mvvm;
using Squirrel;
using C9Logging.Contracts;
using Version = System.Version;

namespace DrameNix.Common.Components.Squirrel
{
    public class VersionManager : BindableBase, IVersionManager
    {
        private readonly ILogService _logService;
        private readonly IEventAggregator _eventAggregator;
        private readonly ISystemService _system;
        /// <summary>
        /// One shared instance, published after each download and matched with == in the
        /// dialog-closed handler, which ties the restart to this dialog and not to any other.
        /// </summary>
        private readonly DialogInfo _dialogInfo = new DialogInfo
        {
            Title = "Restart",
            Message = "An updated version of DORBEDEX Trader application is available, would you like to restart ?",
            Type = DialogType.OkCancel
        };

        private readonly IUserInfoCacheService _userInfoCacheService;
        private bool _hasError;
        private bool _isDownloading;
        /// <summary>
        /// Guards StartVersionManagement against reentry; it is set true at the start and cleared
        /// on each return path of that method.
        /// </summary>
        private bool _isUpdateRunning;

        private string _message;
        private int _progress;
        /// <summary>
        /// Replaced on each run after the previous instance is disposed; it is also disposed just
        /// before a restart.
        /// </summary>
        private UpdateManager _updateManager;

        public VersionManager(ILogService logService, IEventAggregator eventAggregator, ISystemService system,
            IUserInfoCacheService userInfoCacheService)
        {
            _logService = logService;
            _eventAggregator = eventAggregator;
            _system = system;
            _userInfoCacheService = userInfoCacheService;

            // Only a positive close of this manager's own dialog acts. The update manager is
            // disposed with errors ignored. When either the registered command path or the cached
            // SSO token is missing, the app restarts with no arguments; otherwise it launches that
            // path with the token passed after "-s:".
            _eventAggregator.GetEvent<ShowDialogClosed>().Subscribe(info => {
                if ((info == _dialogInfo) && info.Status)
                {
                    try {
                        _updateManager?.Dispose();
                    } catch { }
                    string squirrelPath = GetSquirrelPath();
                    if(squirrelPath == null || _userInfoCacheService.Value.LoginInfo?.SsoToken == null)
                    {
                        UpdateManager.RestartApp(null, null);
                    } else
                    {
                        UpdateManager.RestartApp(squirrelPath, "-s:" + _userInfoCacheService.Value.LoginInfo?.SsoToken);
                    }
                }
            });
        }

        /// <summary>
        /// SetProperty from BindableBase raises PropertyChanged only when the value changes, and
        /// the private setters mean only this class updates the state.
        /// </summary>
        public string Message
        {
            get => _message;
            private set => SetProperty(ref _message, value);
        }

        public int Progress
        {
            get => _progress;
            private set => SetProperty(ref _progress, value);
        }

        public bool IsUpdateRunning
        {
            get => _isUpdateRunning;
            private set => SetProperty(ref _isUpdateRunning, value);
        }

        public bool IsDownloading
        {
            get => _isDownloading;
            private set => SetProperty(ref _isDownloading, value);
        }

        public bool HasError
        {
            get => _hasError;
            private set => SetProperty(ref _hasError, value);
        }

        /// <summary>
        /// Errors while disposing the update manager are swallowed, so disposing never throws from
        /// here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    _updateManager?.Dispose();
                }
                catch
                {
                    // ignored
                }
            }
        }

        private UpdateMode CompareVersions(string targetVersion)
        {
            Version currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
            _logService.Info($"Comparing current version {currentVersion} to target version {targetVersion}");

            if (!Version.TryParse(targetVersion, out Version target))
            {
                _logService.Info(targetVersion + " is not a valid target version sent by rest uri");
                return UpdateMode.NoDownload;
            }

            int result = currentVersion.CompareTo(target);

            if (result == 0)
            {
                return UpdateMode.NoDownload;
            }
            if (result > 0)
            {
                return UpdateMode.Downgrade;
            }

            return UpdateMode.Upgrade;
        }

        /// <summary>
        /// Scans the packages folder one level above the working directory and deletes only files
        /// whose extension is exactly ".nupkg", case-sensitive, and whose name passes IsValidPath.
        /// Any error returns false, which makes StartVersionManagement skip the download.
        /// </summary>
        private bool DeleteNupkgFiles()
        {
            //Since downgrade will always occur, old nupkg files need to removed or delta downloads happen instead of full downloads
            try
            {
                string path = System.IO.Path.Combine(_system.GetWorkingDirectory(), @"..\packages");
                System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(path);

                foreach (System.IO.FileInfo file in directory.GetFiles()) {
                    if (file.Exists && System.IO.Path.GetExtension(file.Name) == ".nupkg" && _system.IsValidPath(file.Name))
                    {
                        file.Delete();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                _logService.Error(e, "failed to delete nupkg files for auto update, auto update will be stoped");
                return false;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Blocks the calling thread until UpdateApp finishes, and forwards each progress report
        /// into Progress. A faulted task throws from Result as an AggregateException, which
        /// propagates to StartVersionManagement. On success the registry is updated and the restart
        /// dialog is published.
        /// </summary>
        private void Download(UpdateManager updateManager, string version)
        {
            // This sets TLS 1.2 for every later ServicePointManager connection in the process, not
            // just this download.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ReleaseEntry release = updateManager.UpdateApp(i => Progress = i).Result;
            // Uses the requested version when one was given, otherwise the version of the release
            // Squirrel applied. If neither exists, an empty string reaches UpdateRegistry, whose
            // Version parse throws there and is only logged.
            UpdateRegistry(string.IsNullOrEmpty(version) && release != null ? release.Version.ToString() : version);

            _eventAggregator.GetEvent<ShowDialog>().Publish(_dialogInfo);
        }

        /// <summary>
        /// Reads the default value of the protocol's open command under the current user and strips
        /// the " --%1" suffix. It returns null if the key or the value is absent, or if reading
        /// throws.
        /// </summary>
        private string GetSquirrelPath()
        {
            try
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\\Classes\\quabevia\\shell\\open\\command"))
                {
                    return ((string)(key?.GetValue("")))?.Replace(" --%1", "");
                }
            }
            catch {
                _logService.Warn("It was not possible to get the Squirrel path.");
                return null;
            }
        }

        /// <summary>
        /// Points the quabevia link handler at the installed app folder for version v. Does nothing
        /// if neither folder exists, and only logs on failure.
        /// </summary>
        private void UpdateRegistry(string v)
        {
            try
            {
                var assembl = Assembly.GetEntryAssembly();
                // new Version throws for an empty or malformed string; the catch below only logs
                // it, and the registry stays unchanged.
                var ver = new Version(v);
                var Maj = ver.Major;
                var Minor = ver.Minor;
                var Build = ver.Build;
                var Rev = ver.Revision;

                var path = System.IO.Path.GetDirectoryName(assembl.Location);
                if (path == null)
                    return;
                var parent = new System.IO.DirectoryInfo(path).Parent;
                if (parent == null)
                    return;
                var Source = parent.FullName;

                var ver1 = string.Format("{0}.{1}.{2}", Maj, Minor, Build);
                var ver2 = string.Format("{0}.{1}.{2}.{3}", Maj, Minor, Build, Rev);

                var app1 = "app-" + ver1;
                var app2 = "app-" + ver2;

                var app1Path = System.IO.Path.Combine(Source, app1);
                var app2Path = System.IO.Path.Combine(Source, app2);

                string AppPath = null;
                if (System.IO.Directory.Exists(app2Path))
                    AppPath = app2Path;
                // Checked after the four-part folder, so when both folders exist the three-part
                // one wins.
                if (System.IO.Directory.Exists(app1Path))
                    AppPath = app1Path;
                if (AppPath == null)
                    return;

                // Marks the key as a URL protocol handler, then sets its open command to the
                // chosen folder's executable followed by the argument placeholder.
                Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Classes\quabevia", "URL Protocol", "quabevia", Microsoft.Win32.RegistryValueKind.String);

                var data = AppPath + @"\DrameNix.exe --%1";
                Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Classes\quabevia\shell\open\command", null, data, Microsoft.Win32.RegistryValueKind.String);

            }
            catch (Exception e)
            {
                _logService.Error(e, "Failed to create Squirrel Registry Keys");
            }
        }

        /// <summary>
        /// An empty version uses the base feed, and the server decides whether an update exists. A
        /// given version pins the feed to "/quabevia/{version}/" on the same host, and the decision
        /// is made by local comparison.
        /// </summary>
        private string GetSquirrelUri(string version, out bool shouldRunSquirreVersionCheck)
        {
            if (string.IsNullOrEmpty(version))
            {
                shouldRunSquirreVersionCheck = true; //it will be determined if squirrel should be run based on server version check during update check
                return ConfigurationManager.AppSettings.Get("SquirrelUri");
            }

            shouldRunSquirreVersionCheck = false;
            // Because the relative part starts with a slash, it replaces the whole path of the
            // configured base and keeps only its scheme, host and port.
            return new Uri(new Uri(ConfigurationManager.AppSettings.Get("SquirrelUri")), "/quabevia/" + version + "/").ToString();
        }


        /// <summary>
        /// Asks the feed whether any releases apply to the installed version, blocking until the
        /// check completes. Any release to apply gives Upgrade. No release, or a failed check
        /// (which is logged and clears IsUpdateRunning), gives NoDownload, so this path never
        /// yields Downgrade.
        /// </summary>
        private UpdateMode RunSquirrelUpdateCheck(UpdateManager updateManager, string squirrelUri)
        {
            Message = "Checking for QuabeVia version update.";
            // The task starts before the try block and is only waited on inside it, so its
            // failures surface from Wait as an AggregateException and are caught.
            Task<UpdateInfo> info = updateManager.CheckForUpdate(false);

            try
            {
                _logService.Info("Checking QuabeVia version from uri=" + squirrelUri);
                info.Wait();

                UpdateInfo updateInfo = info.Result;
                if (updateInfo.ReleasesToApply.Any()) {
                    // CurrentlyInstalledVersion may be null and then prints as empty.
                    Message = $"Attempting to update QuabeVia version oldVersion={updateInfo.CurrentlyInstalledVersion?.Version} newVersion={updateInfo.FutureReleaseEntry.Version}.";
                    _logService.Info(Message);
                    return UpdateMode.Upgrade;
                }

                Message = "QuabeVia is up to date";
                _logService.Info(Message);
                return UpdateMode.NoDownload;
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "");
                IsUpdateRunning = false;
            }

            return UpdateMode.NoDownload;
        }

        /// <summary>
        /// Runs a whole update cycle on the calling thread, blocking on network work; the async
        /// overloads move it to a pool thread. State is reset before any work, so bound views start
        /// from zero progress and an empty message.
        /// </summary>
        public void StartVersionManagement(string version)
        {
            if (_isUpdateRunning) //prevent multiple calls
                return;

            Progress = 0;
            Message = string.Empty;
            IsDownloading = false;
            IsUpdateRunning = true;

            string squirrelUri;
            bool shouldRunSquirreVersionCheck;

            try
            {
                squirrelUri = GetSquirrelUri(version, out shouldRunSquirreVersionCheck);
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Error occured to when creating squirrelUri");
                IsUpdateRunning = false;
                return;
            }

            // Any manager from an earlier run is disposed before a new one is built for this URI.
            _updateManager?.Dispose();

            try
            {
                _updateManager = new UpdateManager(squirrelUri);
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Error occured during version update");
                IsUpdateRunning = false;
                return;
            }

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // An empty version lets the feed decide. A given version is compared locally against
            // the running assembly, which is the only path that can yield Downgrade.
            UpdateMode updateMode = shouldRunSquirreVersionCheck ? RunSquirrelUpdateCheck(updateManager: _updateManager, squirrelUri: squirrelUri) : CompareVersions(version);
            _logService.Info($"Squirrel updateMode={updateMode}");

            bool downloadSafeToRun = true;
            // If clearing the cached packages fails, downloadSafeToRun is false and nothing is
            // downloaded.
            if (updateMode == UpdateMode.Downgrade)
            {
                downloadSafeToRun = DeleteNupkgFiles();
            }

            if (updateMode != UpdateMode.NoDownload && downloadSafeToRun)
            {
                try
                {
                    _logService.Info("Starting download from uri=" + squirrelUri);
                    IsDownloading = true;

                    // If Download throws, shortcut creation is skipped; both catches only log, so
                    // the cycle still ends normally below.
                    Download(_updateManager, version);
                    _updateManager.CreateShortcutsForExecutable("DrameNix.exe", ShortcutLocation.Desktop, true);

                    _logService.Info("Download completed successfully");
                }
                catch (AggregateException ex)
                {
                    _logService.Error(ex, "Error occured during update of QuabeVia version=" + version);
                }
                catch (Exception ex)
                {
                    _logService.Error(ex, "Error occured during update of QuabeVia version=" + version);
                }
                finally
                {
                    IsDownloading = false;
                }
            }

            // Reached on every path past URI and manager setup, so IsUpdateRunning is cleared
            // whether or not a download happened or succeeded.
            Message = string.Empty;
            IsUpdateRunning = false;
        }

        /// <summary>
        /// The empty version means the feed itself decides whether an upgrade exists.
        /// </summary>
        public void StartVersionManagement()
        {
            StartVersionManagement(string.Empty);
        }

        /// <summary>
        /// Wraps the synchronous cycle in a pool task so the caller is not blocked; an exception
        /// escaping StartVersionManagement surfaces when the task is awaited.
        /// </summary>
        public async Task StartVersionManagementAsync(string version)
        {
            await Task.Factory.StartNew(() => StartVersionManagement(version));
        }

        public async Task StartVersionManagementAsync()
        {
            await Task.Factory.StartNew(StartVersionManagement);
        }
    }
}
