/*
 * Handles a backend disconnect caused by a 401 response, but only when the user's read-only
 * DisconnectOnComplianceLoss setting is on. RequestLogOffOnBackendDisconnect reads that setting
 * and shows a relogin dialog once. BackendDisconnectForceLogOut later writes an audit entry and
 * queues the exit or logout on the dispatcher. It relies on state that only the request step fills
 * in: the compliance flag, the cached login manager and the SSO flag. For that reason the request
 * step has to run first.
 */
using System;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.NetStandard;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Authentication.LoginServices.Strategy;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Unity;

namespace QuabeVia.Components.Authentication
{
    public class BackendConnectivityService : BindableBase, IBackendConnectivityService
    {
        private readonly ILogService _logService;
        private readonly IApplicationParameters _applicationParameters;
        private readonly IEventAggregator _eventAggregator;
        private IUserPreferenceCacheService _userPreferenceCacheService;
        private IButtonStore _buttonStore;
        private readonly IDispatcherProvider _provider;
        private bool _isSso;
        private ILoginManager _loginManager;
        private bool _isDisconnectOnComplianceLoss = false;
        private bool _isReloginRequired = false;
        private readonly IUserInfoCacheService _userInfoCacheService;
        /// <summary>
        /// Dialog for non-SSO logins, which offers a relogin with a 30 second countdown.
        /// </summary>
        private readonly DialogInfo _defaultLoginDialogInfo = new DialogInfo()
        {
            Title = "Connection lost. Re-authentication Required",
            Message = "Your connection to Dalmemex was interrupted. For security reasons, please re-authenticate to restore your session.",
            Type = DialogType.ReloginDialog,
            CountDown = true,
            CountDownSeconds = 30,
        };

        /// <summary>
        /// Dialog for IdP, SP and IWA logins, which only offers OK because the application exits
        /// instead.
        /// </summary>
        private readonly DialogInfo _idpLoginDialogInfo = new DialogInfo()
        {
            Title = "Connection Lost",
            Message = "Your connection to Dalmemex was interrupted. Please re-authenticate to restore your session.\n\nDalmemex will now exit - Please re-launch Dalmemex",
            Type = DialogType.ReloginDialog_OK,
            CountDown = true,
            CountDownSeconds = 30,
        };
        public BackendConnectivityService(IContainerProvider containerProvider,
            ILogService logService,
            IApplicationParameters applicationParameters,
            IEventAggregator eventAggregator,
            IDispatcherProvider provider,
            IUserInfoCacheService userInfoCacheService)
        {
            _containerProvider = containerProvider;
            _logService = logService;
            _applicationParameters = applicationParameters;
            _eventAggregator = eventAggregator;
            _provider = provider;
            _userInfoCacheService = userInfoCacheService;
        }
        /// <summary>
        /// Set through SetProperty so bound UI is notified. While it is true, further disconnect
        /// requests show no new dialog.
        /// </summary>
        public bool IsReloginRequired
        {
            get => _isReloginRequired;
            set => SetProperty(ref _isReloginRequired, value);
        }
        public void RequestLogOffOnBackendDisconnect()
        {
            // A missing user info value counts as the setting being off, so no dialog is shown and
            // the later force logout does nothing.
            _isDisconnectOnComplianceLoss = _userInfoCacheService.Value?.ReadOnlySettings.DisconnectOnComplianceLoss ?? false;

            if (_isDisconnectOnComplianceLoss)
            {
                ShowDisconnectDialog();
            }
        }
        /// <summary>
        /// The TriggerType field is "Manual Exit" for a button click and "Timer Expired" otherwise.
        /// The UserPref field reflects the setting as read by the last disconnect request.
        /// </summary>
        public void AddAuditTrail(bool triggeredByButtonClick = false)
        {
            string triggerType = triggeredByButtonClick ? "Manual Exit" : "Timer Expired";

            new LogEventBuilder(_logService)
            .Message("401 Unauthorized - Access Token Expired/Invalid")
            .Property("Context", "401 Unauthorized - Access Token Expired/Invalid")
            .Property("TriggerType", triggerType)
            .Property("UserPref.LogOffOnBeDisconnect", _isDisconnectOnComplianceLoss ? "Enabled" : "Disabled").Info();
        }
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// Writes the field directly, so no property change is raised. The next disconnect request
        /// can show the dialog again.
        /// </summary>
        public void OnRelogin()
        {
            _isReloginRequired = false;
        }
        public void BackendDisconnectForceLogOut()
        {
            // Nothing happens unless the last RequestLogOffOnBackendDisconnect found the setting
            // on.
            if (!_isDisconnectOnComplianceLoss)
                return;

            var loginStrategy = _containerProvider.GetContainer().Resolve<ILoginStrategy>("LoginStrategyDefault");
            var logOffServices = _containerProvider.Resolve<IShellVisibilityService>();
            AddAuditTrail();
            // The work is only queued on the dispatcher, so this method returns before the exit or
            // logout has finished.
            _provider.Dispatcher.BeginInvoke(new Func<Task>(async () =>
            {
                if (_isSso)
                {
                    await logOffServices.ExitApplicationAsync(ExitFrom.IdpTokenExpired);
                }
                else
                {
                    // _loginManager is non-null here because the compliance flag is only true
                    // after ShowDisconnectDialog has resolved it.
                    await _loginManager.DoLogout(string.Empty);
                    loginStrategy.LoginStateContextPublisher.Publish("Dalmemex Logged off", false);
                }
            }));
        }
        private void ShowDisconnectDialog()
        {
            if (_loginManager == null)
            {
                _loginManager = _containerProvider.Resolve<ILoginManager>();
            }
            // SSO means the login type is IdP, SP or IWA. This choice sets both the dialog variant
            // and whether the force logout exits the app.
            _isSso = _loginManager.LoginType.Equals(InitializedLoginState.WithIdp) ||
                    _loginManager.LoginType.Equals(InitializedLoginState.WithSp) ||
                    _loginManager.LoginType.Equals(InitializedLoginState.WithIwa);
            // With a non-empty SymphonyHost no dialog is shown and IsReloginRequired stays as it
            // was. _isSso and _loginManager are still set for a later force logout.
            if (!string.IsNullOrEmpty(_applicationParameters.SymphonyHost))
            {
                return;
            }
            if (!IsReloginRequired)
            {
                // The flag is set before publishing, so repeated 401s show a single dialog. It
                // stays true even if publishing throws.
                IsReloginRequired = true;
                try
                {
                    var dialogInfo = _isSso ? _idpLoginDialogInfo : _defaultLoginDialogInfo;
                    _logService.Error($"Relogin dialog displayed due to 401 error and backend disconnect forced logout is enabled");
                    _eventAggregator.GetEvent<ShowDialog>().Publish(dialogInfo);
                }
                catch (Exception e)
                {
                    _logService.Error($"Error showing relogin dialog: {e}");
                }
            }
        }
    }
}
