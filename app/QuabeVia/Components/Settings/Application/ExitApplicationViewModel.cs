/*
 * Backs the exit confirmation view. On every load it notes whether a call is active on screen or
 * still starting, so the view can warn before exit, and it shows SSO flags from the cached login
 * settings. The exit command passes the UserLogout choice to the shell visibility service, opens
 * the compliance progress window and then starts the exit through that service.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.RecordingIndicator;
using DrameNix.Common.Events;
using DrameNix.Common.Wpf.Controls.RecordingIndicator;
using QuabeVia.Components.Authentication.LoginServices;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using Prism.Commands;
using Prism.Events;

namespace QuabeVia.Components.Settings.Application
{
    public class ExitApplicationViewModel : SelectableViewModelBase, IExitApplicationViewModel
    {
        private readonly ILogService _logService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IEventAggregator _eventAggregator;
        private readonly ISystemService _systemService;
        private readonly IShellVisibilityService _shellVisibilityService;
        private readonly ICallStore _callStore;
        private bool _hasActiveCalls;
        private bool _userLogout;
        
        public ICommand ExitApplicationCommand { get; set; }

        public bool HasActiveCalls
        {
            get => _hasActiveCalls;
            set => SetProperty(ref _hasActiveCalls, value);
        }

        /// <summary>
        /// Gives true when SP-initiated SSO is enabled in the cached login settings.
        /// </summary>
        public bool IsIdpSsoUser => _applicationSettingsCacheService.LoginSettings.SpInitiatedSsoEnabled;
        /// <summary>
        /// Gives true for either Windows integrated authentication or SP-initiated SSO.
        /// </summary>
        public bool IsSsoUser => _applicationSettingsCacheService.LoginSettings.IwaEnabled || IsIdpSsoUser;

        public bool UserLogout
        {
            get => _userLogout;
            set => SetProperty(ref _userLogout, value);
        }

        public IRecordingIndicatorService RecordingIndicatorService { get; }

        public ExitApplicationViewModel(ILogService logService, IShellVisibilityService shellVisibilityService,
            ICallStore callStore, IApplicationSettingsCacheService applicationSettingsCacheService,
            IEventAggregator eventAggregator, ISystemService systemService, IRecordingIndicatorService recordingIndicatorService)
        {
            _logService = logService;
            _shellVisibilityService = shellVisibilityService;
            _callStore = callStore;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _eventAggregator = eventAggregator;
            _systemService = systemService;
            RecordingIndicatorService = recordingIndicatorService;


            ExitApplicationCommand = new DelegateCommand(OnExitApplication);
        }

        public override void OnLoaded()
        {
            // Counts a call that is still initializing as well as one active on screen. The value
            // is taken only at load, so calls that change while the view stays open are not picked
            // up.
            HasActiveCalls = _callStore.Calls.Any(c => c.IsActiveOnUi || c.CallState == CallUiStates.CallInitializing);            

            base.OnLoaded();
        }


        private void OnExitApplication()
        {
            // Copied before the exit starts so the exit sees the user's logout choice.
            _shellVisibilityService.UserLogout = UserLogout;

            // Opens the compliance progress window before the exit begins.
            _eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(ExitComplianceProgressView));
            _shellVisibilityService.ExitApplicationAsync(ExitFrom.NonRequested);
        }
    }
}
