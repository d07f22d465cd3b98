/*
 * Runs the update check shown on the update screen, then hands off to login. Loading the window
 * triggers CheckUpdate, and the provider's events drive what happens next. An available update
 * shows the progress bar and starts UpdateApplication. No update, a timeout or a failure navigates
 * to the login screen through ILoginDependencySetupService, unless a LoginCompleted event has
 * already been received. UI changes are queued on the dispatcher captured at construction.
 */
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Squirrel;
using DrameNix.Common.Events;
using QuabeVia.Components.Authentication;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace QuabeVia.Components.AutoUpdate
{
    public class AutoUpdateViewModel : BindableBase, IDisposable
    {
        private readonly Dispatcher _dispatcher;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;
        private readonly IUpdateProvider _updateProvider;
        private readonly ILoginDependencySetupService _loginDependencySetupService;
        private string _busyText;
        /// <summary>
        /// Volatile because the LoginCompleted handler writes it and the dispatcher callbacks read
        /// it, possibly on different threads.
        /// </summary>
        private volatile bool _loginCompleted;
        private bool _showProgressBar;
        private int _updatePercentage;
        private string _updaterVerbiage;

        public AutoUpdateViewModel(IEventAggregator eventAggregator,
                                   IRegionManager regionManager,
                                   IUpdateProvider updateProvider,
                                   ILoginDependencySetupService loginDependencySetupService)
        {
            _eventAggregator = eventAggregator;
            _updateProvider = updateProvider;
            _regionManager = regionManager;
            this._loginDependencySetupService = loginDependencySetupService;

            _updateProvider.UpdateAvailable += OnUpdateAvailable;
            _updateProvider.NoUpdateAvailable += OnNoUpdateAvailable;
            _updateProvider.OperationTimedOut += OnUpdateTimedOut;
            _updateProvider.UpdateFailed += OnUpdateFailed;
            _updateProvider.Progress += OnUpdatePercentage;

            _updaterVerbiage = "Checking for Updates";
            _showProgressBar = false;

            _dispatcher = Dispatcher.CurrentDispatcher;

            WindowLoadedCommand = new DelegateCommand(OnAutoUpdateLoaded);
            // Once login has completed, later update outcomes no longer navigate, so the user
            // isn't pulled back to the login screen.
            _eventAggregator.GetEvent<LoginCompleted>()
                                   .Subscribe((userInfo) => { _loginCompleted = true; });
        }

        public ICommand WindowLoadedCommand { get; set; }

        public int UpdatePercentage
        {
            get => _updatePercentage;
            set => SetProperty(ref _updatePercentage, value);
        }

        public bool ShowProgressBar
        {
            get => _showProgressBar;
            set => SetProperty(ref _showProgressBar, value);
        }

        public string UpdaterVerbiage
        {
            get => _updaterVerbiage;
            set => SetProperty(ref _updaterVerbiage, value);
        }

        public string BusyText
        {
            get => _busyText;
            set => SetProperty(ref _busyText, value);
        }

        public void Dispose()
        {
        }

        private void OnUpdateTimedOut(string message) { NavigateToLogin(message); }


        private void NavigateToLogin(string message)
        {
            // BeginInvoke queues the work without waiting. The message is always shown, and
            // navigation is skipped if login already completed.
            _dispatcher.BeginInvoke(new Action(() =>
            {
                ShowProgressBar = false;
                UpdaterVerbiage = message;
                if (_loginCompleted)
                {
                    return;
                }
                _loginDependencySetupService.Navigate();
            }));
        }

        private void OnUpdateFailed(string message) { NavigateToLogin(message); }

        /// <summary>
        /// Same flow as NavigateToLogin except that the status text is left unchanged.
        /// </summary>
        private void OnNoUpdateAvailable(string obj)
        {
            // navigate to login if login not completed
            _dispatcher.BeginInvoke(new Action(() =>
            {
                if (_loginCompleted) { return; }

                _loginDependencySetupService.Navigate();
            }));
        }

        private void OnUpdateAvailable(string version)
        {
            _dispatcher.BeginInvoke(new Action(() =>
            {
                ShowProgressBar = true;

                UpdaterVerbiage = "There is a New Version of the Dalmemex App Available.\nPlease Wait While the App Updates Itself.";
            }));
            // Called right after queuing the UI change, on the thread that raised UpdateAvailable,
            // so the update starts without waiting for the UI to refresh.
            _updateProvider.UpdateApplication();
        }

        /// <summary>
        /// Sets the property directly on whichever thread raised Progress, with no dispatcher hop.
        /// </summary>
        private void OnUpdatePercentage(int value) { UpdatePercentage = value; }

        public void OnAutoUpdateLoaded()
        {
            // Invoke hides the progress bar synchronously before the check starts, so a fast
            // UpdateAvailable that shows the bar is not overwritten afterwards.
            _dispatcher.Invoke(new Action(() => { ShowProgressBar = false; }));

            _updateProvider.CheckUpdate();
        }
    }
}
