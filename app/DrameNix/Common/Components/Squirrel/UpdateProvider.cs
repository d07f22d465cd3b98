/*
 * Checks for and applies application updates through Squirrel and reports outcomes through events.
 * The constructor sets up the update manager and a five-second watchdog timer only when AutoUpdate
 * is on, while ForceUpdate sets them up regardless. CheckCore runs the watchdog around the server
 * call and raises UpdateAvailable, NoUpdateAvailable or UpdateFailed; the timer raises
 * OperationTimedOut if no answer came. UpdateCore applies the update, disposes this provider and
 * restarts the app.
 */
namespace DrameNix.Common.Components.Squirrel
{
    using DrameNix.Common.Config;
    using DrameNix.Contracts;
    using global::Squirrel;
    using System;
    using System.Configuration;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using System.Timers;
    using C9Logging.Contracts;

    using Timer = System.Timers.Timer;



    public class UpdateProvider : IUpdateProvider, IDisposable
    {
        #region Private Fields
        private readonly ILogService _logService;
        private IUpdateManager _updateManager;
        private Timer _updateTimer;
        private readonly IAppSettings _appSettings;
        private bool _isDisposed;
        /// <summary>
        /// Set by CheckCore once the server answers and read on the timer thread. Nothing here sets
        /// it back to false, so after one answered check the elapsed handler stays silent.
        /// </summary>
        private volatile bool _updateReturned; 
        #endregion

        #region Public Constructor
        public UpdateProvider(ILogService logService, IAppSettings appSettings)
        {
            _logService = logService;
            _appSettings = appSettings;
            Initialize();
        } 
        #endregion

        #region Private Methods
        private void Initialize()
        {
            if (_appSettings.AutoUpdate)
            {
                InitializeCore();
            }
        }

        private void InitializeCore()
        {
            try
            {
                if (_updateManager == null)
                {
                    // The server location comes from the SquirrelUri app setting. The manager is
                    // created once and reused by later calls.
                    _updateManager = new UpdateManager(ConfigurationManager.AppSettings.Get("SquirrelUri"));
                }

                if (_updateTimer == null)
                {
                    // Started by CheckCore, not here. As a System.Timers.Timer, its Elapsed
                    // handler runs on a thread-pool thread.
                    _updateTimer = new Timer(5000);
                }

                // Removing before adding keeps a single subscription when this runs again, as it
                // does on each ForceUpdate.
                _updateTimer.Elapsed -= OnUpdateTimerElapsed;
                _updateTimer.Elapsed += OnUpdateTimerElapsed;
            }
            catch (Exception exception)
            {
                // The failure is only logged; each field keeps whatever was assigned before it.
                _logService.Error(exception, "Unable to intitialize Squirrel update manager.");
            }
        }

        /// <summary>
        /// Stops the timer first, so it fires at most once per start. If the server has not
        /// answered within 5 seconds, OperationTimedOut receives the unavailable message.
        /// </summary>
        private void OnUpdateTimerElapsed(object sender, ElapsedEventArgs e)
        {
            _updateTimer.Stop();

            if (_updateReturned)
            {
                return;
            }
            
            OperationTimedOut?.Invoke("Update Server Unavailable.");
        } 
        #endregion

        #region Public Methods
        public void ForceUpdate()
        {
            // Remove-then-add keeps repeated ForceUpdate calls from queuing several update runs.
            UpdateAvailable -= OnForceUpdate;
            UpdateAvailable += OnForceUpdate;
            InitializeCore();
            CheckCore();
        }

        /// <summary>
        /// Unsubscribes itself first, so a later check that finds an update only notifies listeners
        /// and starts no update.
        /// </summary>
        private void OnForceUpdate(string obj)
        {
            UpdateAvailable -= OnForceUpdate;

            UpdateCore();
        }
        #endregion

        #region Public Events
        public event Action<string> UpdateAvailable;
        public event Action<string> NoUpdateAvailable;
        public event Action<string> OperationTimedOut;
        public event Action<string> UpdateFailed;
        #endregion

        #region Public Methods
        public void UpdateApplication()
        {
            if (_appSettings.AutoUpdate)
            {
                UpdateApplicationCore();
            }
        }

        private void UpdateApplicationCore()
        {
            UpdateCore();
        }

        /// <summary>
        /// Runs as a background task and returns at once. UpdateApp receives the Progress delegate
        /// as it is at that moment, so handlers added later get no progress.
        /// </summary>
        private void UpdateCore()
        {
            Task.Run(async () =>
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                await _updateManager.UpdateApp(Progress);
                // Releases the timer and update manager before the restart.
                Dispose();

                UpdateManager.RestartApp();

                return;
            }).ContinueWith(task =>
            {
                if (!task.IsFaulted)
                {
                    return;
                }

                // The log gets every inner exception message joined with commas, but UpdateFailed
                // receives an empty string.
                var message = task.Exception == null ? string.Empty : string.Join(",", task.Exception.InnerExceptions.Select(x => x.Message));

                _logService.Error("Error occured during update of QuabeVia version " + message);
                UpdateFailed?.Invoke(string.Empty);
            });
        }

        public void CheckUpdate()
        {
            if (_appSettings.AutoUpdate)
            {
                CheckUpdateCore();
            }
        }

        private void CheckUpdateCore()
        {
            CheckCore();
        }

        /// <summary>
        /// Relies on InitializeCore having created the timer and manager. The timer starts before
        /// the server call so the watchdog covers it.
        /// </summary>
        private void CheckCore()
        {
            Task.Run(async () =>
            {
                _updateTimer.Start();
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                var updateInfo = await _updateManager.CheckForUpdate();

                // Set before the timer stops, so an Elapsed already under way sees the answer and
                // raises nothing.
                _updateReturned = true;
                _updateTimer.Stop();

                _logService.Info("Checking for QuabeVia version update.");

                // Any failure in this task, including a faulted check, is logged and reported
                // through UpdateFailed by the continuation below.
                if (updateInfo.ReleasesToApply.Any())
                {
                    _logService.Info(
                        $"Attempting to update QuabeVia version from {updateInfo.CurrentlyInstalledVersion?.Version} to {updateInfo.FutureReleaseEntry.Version}."
                    );

                    UpdateAvailable?.Invoke(updateInfo.FutureReleaseEntry.Version.ToString());
                }
                else
                {
                    NoUpdateAvailable?.Invoke(updateInfo.CurrentlyInstalledVersion.Version.ToString());
                }

                return;
            }).ContinueWith(task =>
            {
                if (!task.IsFaulted)
                {
                    return;
                }

                var message = task.Exception == null ? string.Empty : string.Join(",", task.Exception.InnerExceptions.Select(x => x.Message));

                _logService.Error("Error occured while checking for QuabeVia version update " + message);

                // A watchdog that has already fired has given the caller its result; otherwise it
                // is stopped, so the caller gets one result, not a timeout as well.
                if (_updateTimer != null && !_updateTimer.Enabled && !_updateReturned)
                {
                    return;
                }

                _updateTimer?.Stop();
                UpdateFailed?.Invoke(string.Empty);
            });
        } 
        #endregion
        #region IDisposable
        /// <summary>
        /// Returns early when no timer exists; nothing is released then, and _isDisposed stays
        /// false.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            if (_updateTimer == null)
            {
                return;
            }

            if (_updateTimer.Enabled)
            {
                _updateTimer.Stop();
            }

            _updateTimer.Elapsed -= OnUpdateTimerElapsed;
            _updateTimer.Dispose();
            _updateManager?.Dispose();

            _isDisposed = true;
        }

        /// <summary>
        /// This class never raises Progress itself; UpdateCore hands its delegate to UpdateApp.
        /// </summary>
        public event Action<int> Progress;
        #endregion
    }
}
