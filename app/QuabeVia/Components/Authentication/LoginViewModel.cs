using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Events;
using QuabeVia.Components.Authentication.LoginServices;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Windows.Input;

namespace QuabeVia.Components.Authentication
{
    /// <summary>
    /// Login view model.
    /// </summary>
    public class LoginViewModel : BindableBase, IDisposable
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;

        /// <summary>
        /// Gets or sets login manager.
        /// </summary>
        public ILoginManager LoginManager { get; set; }

        /// <summary>
        /// Gets or sets the application size service.
        /// </summary>
        public IApplicationSizeService ApplicationSizeService { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator">Event aggregator.</param>
        /// <param name="loginManager">Login manager.</param>
        /// <param name="notificationViewModel">Notification view model.</param>
        /// <param name="applicationSizeService">Application Size Service.</param>
        /// <param name="applicationSettingsCacheService">App config cache</param>
        /// <param name="shellVisibilityService">Shell Visibility Service.</param>
        public LoginViewModel(
            IEventAggregator eventAggregator,
            ILoginManager loginManager,
            INotificationViewModel notificationViewModel,
            IApplicationSizeService applicationSizeService,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IShellVisibilityService shellVisibilityService)
        {
            NotificationViewModel = notificationViewModel;
            _eventAggregator = eventAggregator;
            _applicationSettingsCacheService = applicationSettingsCacheService;

            LoginManager = loginManager;
            ApplicationSizeService = applicationSizeService;
            ProxySettingsCommand = new DelegateCommand(OnProxySettings);
            // The window is sized for the login page as soon as this view model is built.
            shellVisibilityService.InitLoginPageWindowSize();
        }

        /// <summary>
        /// Gets notification view model.
        /// </summary>
        public INotificationViewModel NotificationViewModel { get; }

        /// <summary>
        /// Gets or sets exit command.
        /// </summary>
        public ICommand ExitCommand { get; set; }

        /// <summary>
        /// Gets proxy settings command.
        /// </summary>
        public ICommand ProxySettingsCommand { get; set; }

        /// <summary>
        /// Invoked on dispose.
        /// </summary>
        public void Dispose()
        {
            // Disposing closes any flyout open on the right side.
            _eventAggregator.GetEvent<CloseFlyout>().Publish(FlyoutLocation.Position_Right);
        }

        /// <summary>
        /// Handles proxy settings.
        /// </summary>
        private void OnProxySettings()
        {
            // Opens the ProxySettings child window by passing its type.
            _eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(ProxySettings));
        }
    }
}
