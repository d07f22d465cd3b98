/*
 * Tracks three do-not-disturb flags for the signed-in user: dial tone (PBX or cloud dial tone),
 * intercom, and a global flag that is always recomputed as the OR of the stored dial-tone setting
 * and the stored intercom preference. Some collaborators are resolved from the container only in
 * OnLoginCompleted, which also enables the toggles, so toggling before login does nothing and
 * OnLogoff disables them again. Each flag's setter acts only when the value really changes, and
 * then passes the new state to the busy light, function keys and the call or intercom service. An
 * intercom change is written to the preference cache first, then pushed to the gateway and over
 * REST, and rolled back if that push throws.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.CloudDialTone.Contracts.Services;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Services;
using C9ButtonBoard.Contracts.Services;
using Prism.Ioc;
using DrameNix.Common.FunctionKeys;
using Prism.Mvvm;
using QuabeVia.Components.Authentication.LoginServices;
using DrameNix.Common.Components.Audio;

namespace QuabeVia.Components.Services
{
    public class DndService : BindableBase, IDndService
    {
        private readonly ILogService _logService;
        private readonly IContainerProvider _container;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IRestCallService _restCallService;
        private readonly IGatewayService _gatewayService;
        private readonly IFunctionKeyService _functionKeyService;
        private readonly IBusyLightService _busyLightService;

        private IIntercomService _intercomService;
        private IButtonBoardService _buttonBoardService;
        private ICallManager _callManager;
        private ICdtManager _cdtManager;
        private ILoginDataManager _loginDataManager;

        /// <summary>
        /// Gates TogglePbxDnd; false until login and whenever the configured dial-tone product is
        /// FeatureDisabled.
        /// </summary>
        private bool _pbxDndEnabled;
        private bool _globalDndOn;
        private bool _pbxDndOn;
        private bool _intercomDndOn;
        /// <summary>
        /// Gates ToggleIntercomDnd; set true only in OnLoginCompleted and cleared on logoff,
        /// without property notification.
        /// </summary>
        private bool _intercomDndEnabled;

        /// <summary>
        /// Raised with the intercom state after login and after every intercom toggle attempt,
        /// including one that was rolled back.
        /// </summary>
        public event Action<bool> OnIntercomDndToggled;

        public DndService (ILogService logService, IContainerProvider container, IApplicationSettingsCacheService applicationSettingsCacheService, IUserPreferenceCacheService userPreferenceCacheService, IRestCallService restCallService, IGatewayService gatewayService, IFunctionKeyService functionKeyService, IBusyLightService busyLightService)
        {
            _logService = logService;
            _container = container;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _restCallService = restCallService;
            _gatewayService = gatewayService;
            _functionKeyService = functionKeyService;
            _busyLightService = busyLightService;

            PbxDndEnabled = false;
            _intercomDndEnabled = false;
        }

        public bool PbxDndEnabled
        {
            get => _pbxDndEnabled;
            set => SetProperty(ref _pbxDndEnabled, value);
        }

        public bool GlobalDndOn
        {
            get => _globalDndOn;
            set
            {
                // SetProperty returns true only when the value changes, so reassigning the same
                // value, as the toggles do after recomputing it, causes no busy-light refresh or
                // function-key update.
                if (SetProperty(ref _globalDndOn, value))
                {
                    // The busy light always receives all three flags, so it sees the other two
                    // properties as they stand at this moment; the order in which callers set the
                    // flags decides what it sees in between.
                    _busyLightService.RefreshDnd(GlobalDndOn, PbxDndOn, IntercomDndOn);
                    _functionKeyService.UpdateFunctionKeyState(MappedFunctionKey.DndGlobal, value ? FunctionState.On : FunctionState.Off);
                }
            }
        }

        public bool PbxDndOn
        {
            get => _pbxDndOn;
            set
            {
                if (SetProperty(ref _pbxDndOn, value))
                {
                    _busyLightService.RefreshDnd(GlobalDndOn, PbxDndOn, IntercomDndOn);
                    _buttonBoardService?.OnC2CDnDChanged(value);
                    _functionKeyService.UpdateFunctionKeyState(MappedFunctionKey.DndDialTone, value ? FunctionState.On : FunctionState.Off);
                    // Only the call service for the configured dial-tone product is told; with
                    // FeatureDisabled neither is, and before OnLoginCompleted both references are
                    // null, so the null-conditional calls are skipped.
                    if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Pbx)
                    {
                        _callManager?.DndToggled(value);
                    }
                    if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CloudDialTone)
                    {
                        _cdtManager?.DndToggled(value);
                    }
                }
            }
        }

        public bool IntercomDndOn
        {
            get => _intercomDndOn;
            set
            {
                // Before login _intercomService is null: the value is still stored and
                // PropertyChanged still raised, but neither the busy light nor the intercom
                // service is updated.
                if (SetProperty(ref _intercomDndOn, value) && _intercomService != null)
                {
                    _busyLightService.RefreshDnd(GlobalDndOn, PbxDndOn, IntercomDndOn);
                    _intercomService.IsDnd = value;
                }
            }
        }

        public void OnLoginCompleted ()
        {
            _intercomService = _container.Resolve<IIntercomService>();
            _buttonBoardService = _container.Resolve<IButtonBoardService>();
            _callManager = _container.Resolve<ICallManager>();
            _cdtManager = _container.Resolve<ICdtManager>();
            _loginDataManager = _container.Resolve<ILoginDataManager>();

            // Any dial-tone product other than FeatureDisabled, Pbx or CloudDialTone, enables the
            // PBX toggle.
            PbxDndEnabled = _userPreferenceCacheService.General.DialToneProduct != DialPlanProduct.FeatureDisabled;
            _intercomDndEnabled = true;

            if (PbxDndEnabled)
            {
                // When PBX DND is disabled, PbxDndOn keeps its earlier value, while GlobalDndOn
                // below still reads the stored Dnd setting.
                PbxDndOn = _applicationSettingsCacheService.Dnd;
            }

            IntercomDndOn = _userPreferenceCacheService.General.IcmDoNotDisturb;
            // Set after the two specific flags so that its busy-light refresh sees their new
            // values.
            GlobalDndOn = _applicationSettingsCacheService.Dnd || _userPreferenceCacheService.General.IcmDoNotDisturb;
            OnIntercomDndToggled?.Invoke(IntercomDndOn);
        }

        /// <summary>
        /// Only disables both toggles; the three flags and the resolved services keep their values
        /// until the next login resolves and sets them again.
        /// </summary>
        public void OnLogoff ()
        {
            _logService.Info($"Dnd Service: OnLogoff started.");
            PbxDndEnabled = false;
            _intercomDndEnabled = false;
            _logService.Info($"Dnd Service: OnLogoff finished.");
        }

        public void TogglePbxDnd ()
        {
            if (PbxDndEnabled)
            {
                // The persisted setting is flipped first and PbxDndOn is copied from it, then
                // GlobalDndOn is recomputed: a stored Dnd of false with the intercom preference
                // true gives PbxDndOn true and GlobalDndOn true.
                _applicationSettingsCacheService.Dnd = !_applicationSettingsCacheService.Dnd;
                _logService.Info($"ToggleDnD={_applicationSettingsCacheService.Dnd}");

                PbxDndOn = _applicationSettingsCacheService.Dnd;
                GlobalDndOn = _applicationSettingsCacheService.Dnd || _userPreferenceCacheService.General.IcmDoNotDisturb;
            }
        }

        public async Task ToggleIntercomDnd ()
        {
            if (_intercomDndEnabled)
            {
                // Kept so that a failed push can restore the previous preference.
                bool currentValue = _userPreferenceCacheService.General.IcmDoNotDisturb;
                _userPreferenceCacheService.General.IcmDoNotDisturb = !currentValue;

                // Updated optimistically before the server call, so IntercomDndOn and GlobalDndOn
                // already show the new state while UpdateDnd is awaited.
                IntercomDndOn = _userPreferenceCacheService.General.IcmDoNotDisturb;
                GlobalDndOn = _applicationSettingsCacheService.Dnd || _userPreferenceCacheService.General.IcmDoNotDisturb;
                try
                {
                    await UpdateDnd();
                }
                catch
                {
                    // Any exception from the gateway or REST call reverts the preference and is
                    // swallowed, so the returned task still completes normally; a response with a
                    // failing status code is only logged in UpdateDnd and keeps the new value.
                    _userPreferenceCacheService.General.IcmDoNotDisturb = currentValue;
                }
                finally
                {
                    // Runs on success and failure alike: it resyncs both flags from the
                    // preference, which reverts them after a rollback, and raises
                    // OnIntercomDndToggled.
                    IntercomDndOn = _userPreferenceCacheService.General.IcmDoNotDisturb;
                    OnIntercomDndToggled?.Invoke(IntercomDndOn);
                    GlobalDndOn = _applicationSettingsCacheService.Dnd || _userPreferenceCacheService.General.IcmDoNotDisturb;
                }
            }
        }

        /// <summary>
        /// Drives both flags toward the opposite of the current global state rather than flipping
        /// each one. With PBX on and intercom off, GlobalDndOn is true and the target is false, so
        /// only TogglePbxDnd runs and both end off; when PBX DND is disabled its toggle does
        /// nothing and only the intercom follows the target.
        /// </summary>
        public async Task ToggleGlobalDnd ()
        {
            bool targetState = !GlobalDndOn;

            if (PbxDndOn != targetState)
            {
                TogglePbxDnd();
            }

            if (IntercomDndOn != targetState)
            {
                await ToggleIntercomDnd();
            }
        }

        /// <summary>
        /// Sends the current intercom preference as "1" or "0", first as the gateway user status
        /// and then as a doNotDisturb command through a REST PUT; a non-success status is logged,
        /// not thrown.
        /// </summary>
        private async Task UpdateDnd ()
        {
            string value = _userPreferenceCacheService.General.IcmDoNotDisturb ? "1" : "0";
            _gatewayService.SetUserStatus(value);
            var content = new Dictionary<string, string>()
            {
                { "cmd", "doNotDisturb" },
                { "data", value },
            };

            var result = await _restCallService.PutDataAsync(content, "Error updating do not disturb");
            if (!result.IsSuccessStatusCode)
            {
                _logService.Error($"Error persisting do not disturb status: {result.Status}");
            }
        }
    }
}
