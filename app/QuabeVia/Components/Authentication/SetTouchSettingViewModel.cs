/*
 * Backs the screen shown after login where the user chooses touch mode. A timer ticks once a
 * second and counts down, and NextCommand runs on its own when the count runs out or when the user
 * presses it. NextCommand stops the timer, moves to the main view, announces that login is
 * complete, and stores the touch choice in both the size service and the saved window settings.
 */
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Threading;
using System.Windows.Input;
using C9Logging.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Contracts.Common;
using ITimer = DrameNix.Contracts.Common.ITimer;
using C9Theme;

namespace QuabeVia.Components.Authentication
{
    public class SetTouchSettingViewModel : BindableBase, ISetTouchSettingViewModel, IDisposable
    {
        private readonly IRegionManager _regionManager;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILogService _logService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IAssemblyService _assemblyService;
        private readonly IApplicationSizeService _applicationSizeService;
        private readonly IDispatcherProvider _dispatcherProvider;
        /// <summary>
        /// The countdown starts at 10 and is lowered once per timer tick.
        /// </summary>
        private int _countdownSeconds = 10;

        private bool _touchEnabled;
        private string _autoCloseCountDownLabel;
        private ITimer _autoNextTimer;

        public SetTouchSettingViewModel(IRegionManager regionManager,
                                        IUserInfoCacheService userInfoCacheService,
                                        IEventAggregator eventAggregator,
                                        ILogService logService,
                                        IApplicationSettingsCacheService applicationSettingsCacheService,
                                        IAssemblyService assemblyService,
                                        IApplicationSizeService applicationSizeService,
                                        ITimerFactory timerFactory,
                                        IDispatcherProvider dispatcherProvider)
        {
            _regionManager = regionManager;
            _userInfoCacheService = userInfoCacheService;
            _eventAggregator = eventAggregator;
            _logService = logService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _assemblyService = assemblyService;
            _applicationSizeService = applicationSizeService;
            _dispatcherProvider = dispatcherProvider;

            // The timer is disposed first so that a queued tick cannot fire the command a second
            // time from the countdown.
            NextCommand = new DelegateCommand(() =>
            {
                _autoNextTimer?.Dispose();
                _autoNextTimer = null;

                _regionManager.RequestNavigate(RegionName.MainRegion, new Uri("MainView", UriKind.Relative));
                _eventAggregator.GetEvent<LoginCompleted>().Publish(_userInfoCacheService.Value);
                _applicationSizeService.TouchModeEnabled = TouchEnabled;
                _applicationSettingsCacheService.WindowSettings.TouchEnabled = TouchEnabled;
                // SaveAsync is not awaited, so navigation and the LoginCompleted event do not wait
                // for the settings write.
                _applicationSettingsCacheService.SaveAsync();
            });

            // The first tick comes after one second, then one each second.
            _autoNextTimer = timerFactory.Create(TimerCallback, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        private void TimerCallback(object a)
        {
            // Timer ticks may arrive off the UI thread, so the label change and the command run
            // through the dispatcher.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Post-decrement: from 10 the label reads 9, down to 0 on the tenth tick. The
                // eleventh tick finds 0, so it runs NextCommand about eleven seconds after
                // creation.
                if (_countdownSeconds-- > 0)
                    AutoCloseCountDownLabel = $"Auto-closing in {_countdownSeconds} second(s)...";
                else
                    NextCommand.Execute(null);
            }));
        }

  
        public ICommand NextCommand { get; }

        public bool TouchEnabled
        {
            get { return _touchEnabled; }
            set { SetProperty(ref _touchEnabled, value); }
        }

        public string AutoCloseCountDownLabel
        {
            get { return _autoCloseCountDownLabel; }
            private set { SetProperty(ref _autoCloseCountDownLabel, value); }
        }

        public string Version
        {
            get
            {
                return _assemblyService
                    .GetAssemblyVersionObject().ToString(2);
            }
        }

        /// <summary>
        /// Stops the countdown if the view is dropped before NextCommand ran.
        /// </summary>
        public void Dispose()
        {
            _autoNextTimer?.Dispose();
        }
    }
}
