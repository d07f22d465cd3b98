/*
 * Models a dial-pad button that starts, cancels or forwards a SIP intercom call to the one user
 * described by its static button data. UI taps and hardware presses reach Invoke, which runs on
 * the dispatcher and chooses an action from three pieces of shared state: an in-flight
 * cancellation token source, the IsRequesting/Request pair, and the Linked view model. While
 * nothing is linked, the button asks the dynamic intercom service for a call and passes itself
 * along. Once a view model is linked, invokes and cancels go to that view model's InvokeCommand
 * instead. Latching changes are sent by REST PUT and undone on failure, and settings edits are
 * pushed to the cloud hub.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using C9CallTypes.Intercom.AdvancedSettings;
using C9CallTypes.Intercom.Connection;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Connection;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Intercom.Services.UserService;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using C9CloudHub.Contracts.Services;
using Prism.Commands;

namespace C9CallTypes.Intercom
{
    public class SipDynamicIntercomSpeedDialModel : DialPadItem, ISipDynamicIntercomSpeedDialModel, IHardwareButtonPressAware
    {
        private readonly ILogService _logService;
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private readonly IDialogService _dialogService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IButtonStore _buttonStore;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IRestCallService _restCallService;
        private readonly INotificationService _notificationService;
        /// <summary>
        /// When set, every Invoke is forwarded to this view model instead of starting or cancelling
        /// a request here.
        /// </summary>
        private ISipDynamicIntercomViewModel _linked;
        private bool _isRequesting;
        /// <summary>
        /// Non-null only while a request started by Invoke is being awaited; its presence makes the
        /// next Invoke cancel that request and do nothing else.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private ISipIntercomCallInfo _callInfo;
        public IAudioDeviceManager AudioDeviceManager { get; }
        public SipDynamicIntercomSpeedDialModel(ILogService logService, IDynamicIntercomService dynamicIntercomService, SipDynamicIntercomStaticButton button,
            IDialogService dialogService, ICloudHubService cloudHubService, IAudioDeviceManager audioDeviceManager, IUserInfoCacheService userInfoCacheService, IButtonStore buttonStore,
            IDispatcherProvider dispatcherProvider, IRestCallService restCallService, INotificationService notificationService, IUIClickModeService uiClickModeService)
        {
            _logService = logService;
            UIClickModeService = uiClickModeService;
            _dynamicIntercomService = dynamicIntercomService;
            // The command argument is used as the audio target only when it is an
            // AudioDeviceTarget; any other value, including null, leaves the target null.
            InvokeAction = o =>
            {
                AudioDeviceTarget? audioDeviceTarget = null;
                if (o is AudioDeviceTarget deviceTarget) audioDeviceTarget = deviceTarget;
                Invoke(IntercomInvokeMode.Invoke, InvokeSource.Ui, audioDeviceTarget);
            };
            // The argument is cast straight to bool, so binding anything other than a boolean
            // pressed state fails at the cast.
            TouchInvokeCommand = new DelegateCommand<object>(pressed =>
            {
                UIClickModeService.HardwareInvoke(UIClickModeService, this, (bool)pressed, HardwareType.TouchScreen,
                    IsLatching);
            });
            ShowAdvancedSettingsCommand = new DelegateCommand(ShowAdvancedSettings);
            _dialogService = dialogService;
            _cloudHubService = cloudHubService;
            _buttonStore = buttonStore;
            _dispatcherProvider = dispatcherProvider;
            _restCallService = restCallService;
            _notificationService = notificationService;
            AudioDeviceManager = audioDeviceManager;
            // Read once here, so later changes in the cache are not seen through UserInfo.
            UserInfo = userInfoCacheService.Value;
            User = new DynamicIntercomUser()
            {
                Id = button.userId,
                UserName = button.dialPlanTargetUserName,
                FirstName = button.dialPlanUserFirstName,
                LastName = button.dialPlanUserLastName,
                DialPlan = button.dialPlan,
                SbcIp = button.sbcAddress
            };
            // The appearance id as text becomes the "id" sent when latching is toggled.
            C9RefNum = button.appearanceId.ToString();
            IsLatching = button.latching;
            ButtonLabel = button.label;
        }

        public ICommand ShowAdvancedSettingsCommand { get;  set; }
        public override bool CanSearchResultToggle=>true;
        /// <summary>
        /// The flag is flipped before the PUT so the request carries the new value. For example,
        /// latching true becomes false, "False" is sent, and a non-success status sets it back to
        /// true and skips the KPI log.
        /// </summary>
        protected override async Task ToggleIsLatching()
        {
            IsLatching = !IsLatching;
            var parameters = new Dictionary<string, string>
            {
                {"id", C9RefNum},
                {"isLatching", IsLatching.ToString()},
                {"label", ButtonLabel},
                {"cmd", "sipDialPlanAppearance"},
                {"action", "sip"}
            };
            var response =
                await _restCallService.PutAsync<SipDynamicIntercomStaticButton>(parameters, null);
            if (!response.IsSuccessStatusCode)
            {
                IsLatching = !IsLatching;
                return;
            }

            if(IsLatching)
                _logService.Kpi("Sip Dynamic Intercom Button behavior set to Latching through context menu.");
            else
                _logService.Kpi("Sip Dynamic Intercom Button behavior set to Momentary through context menu.");
        }


        public override string C9RefNum { get; }
        public override CallType CallType => CallType.Intercom;
        public override int SortPriority => 2;

        public string Number { get; set; }

        /// <summary>
        /// The setter calls UpdateButton on every assignment, even when the value does not change.
        /// </summary>
        public bool IsRequesting
        {
            get => _isRequesting;
            set
            {
                SetProperty(ref _isRequesting, value);
                // Notify subscribers that appearance changed.
                _cloudHubService.UpdateButton(this);
            }
        }

        public IDynamicIntercomService DynamicIntercomService => _dynamicIntercomService;

        public ISipIntercomCallInfo Request
        {
            get => _callInfo;
            set => SetProperty(ref _callInfo, value);
        }

        public IDynamicIntercomUser User { get; }
        public UserInfo UserInfo { get; }

        public ISipDynamicIntercomViewModel Linked
        {
            get => _linked;
            set => SetProperty(ref _linked, value);
        }

        /// <summary>
        /// Linking clears the pending-request state, so a later Invoke goes to the linked view
        /// model rather than sending another cancel.
        /// </summary>
        public void Link(ISipDynamicIntercomViewModel sipIntercomViewModel)
        {
            Linked = sipIntercomViewModel;
            IsRequesting = false;
            Request = null;
        }

        /// <summary>
        /// Also clears ForceLatched, so the next hardware press checks latching enforcement again
        /// from a clean state.
        /// </summary>
        public void UnLink()
        {
            Linked = null;
            Request = null;
            ForceLatched = false;
            IsRequesting = false;
        }

        /// <summary>
        /// Does nothing unless the intercom service reports it is registered. The rest runs later
        /// on the dispatcher, so the caller never waits for the request.
        /// </summary>
        public void Invoke(IntercomInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null)
        {
            if (!_dynamicIntercomService.Registered) return;

            _dispatcherProvider.Dispatcher.BeginInvoke((Action) (async () =>
            {
                // A second invoke during an awaited request only cancels it; the finally block of
                // the first invoke clears the field.
                if (_cancellationTokenSource != null)
                {
                    if (!_cancellationTokenSource.IsCancellationRequested)
                    {
                        _cancellationTokenSource.Cancel();
                        _cancellationTokenSource.Dispose();
                    }

                    return;
                }

                // An explicit cancel with nothing linked only acts when a request is pending and
                // its call info is known; otherwise it is ignored.
                if (invokeMode == IntercomInvokeMode.Cancel)
                {
                    if (_linked == null)
                    {
                        if (IsRequesting && Request != null)
                        {
                            // The empty ExecuteResult discards the connection result because
                            // nothing here needs it.
                            _buttonStore.OnConnectionStrategyInvoke<IIntercomConnection,
                                SipDynamicIntercomConnectionResult>(
                                new SipDynamicIntercomConnectionRequest(Request, IntercomInvokeMode.Cancel, null, invokeSource)
                                {
                                    ExecuteResult = r => { }
                                });
                        }
                    }
                    else
                    {
                        _linked.InvokeCommand.Execute(IntercomInvokeMode.Cancel);
                    }
                }
                else
                {
                    if (_linked == null)
                    {
                        // First press while unlinked: mark the button as requesting, then hand the
                        // service this model and a fresh token source so the request can be
                        // cancelled.
                        if (!IsRequesting)
                        {
                            IsRequesting = true;
                            _cancellationTokenSource = new CancellationTokenSource();
                            try
                            {
                                await _dynamicIntercomService.RequestSipIntercom(User, invokeSource, this,
                                    audioDeviceTarget, _cancellationTokenSource);
                            }
                            catch
                            {
                                // On failure the requesting flag is reset before the exception is
                                // rethrown, so the button's appearance does not stay in the
                                // requesting state.
                                IsRequesting = false;
                                throw;
                            }
                            finally
                            {
                                // Cancelling after the await tells anything still holding the token
                                // that this request is over; the null below lets the next invoke start
                                // fresh, even when the request threw.
                                if (_cancellationTokenSource.IsCancellationRequested == false)
                                {
                                    _cancellationTokenSource.Cancel();
                                    _cancellationTokenSource.Dispose();
                                }

                                _cancellationTokenSource = null;
                            }
                        }
                        else
                        {
                            // A press while already requesting, with no await in flight, cancels
                            // the known request, so the second press works like a toggle.
                            if (Request != null)
                            {
                                _buttonStore.OnConnectionStrategyInvoke<IIntercomConnection,
                                    SipDynamicIntercomConnectionResult>(
                                    new SipDynamicIntercomConnectionRequest(Request, IntercomInvokeMode.Cancel, null, invokeSource)
                                    {
                                        ExecuteResult = r => { }
                                    });
                            }
                        }
                    }
                    else
                    {
                        // When linked, a normal invoke passes the audio target, whereas a cancel
                        // passes the Cancel mode.
                        _linked.InvokeCommand.Execute(audioDeviceTarget);
                    }
                }
            }));
        }


        /// <summary>
        /// The settings object gets this model and the services it needs, so the dialog can apply
        /// its changes itself; "settings" is the parameter key under which it is passed.
        /// </summary>
        public void ShowAdvancedSettings()
        {
            var settings = new SipDynamicIntercomSettings(this,
                _cloudHubService, _restCallService, _notificationService, _logService);
            _logService.Kpi("Sip Dynamic Intercom Advanced Settings used");
            _dialogService.ShowDialog("AdvancedSettings", "settings", settings);
        }
        /// <summary>
        /// Other settings types are ignored. A blank or whitespace label keeps the current label,
        /// but IsLatching is always taken from the settings.
        /// </summary>
        public void ApplySettings(Settings settings)
        {
            if (!(settings is SipDynamicIntercomSettings sipDynamicIntercomSettings))
                return;
            if (!string.IsNullOrWhiteSpace(sipDynamicIntercomSettings.Label))
                ButtonLabel = sipDynamicIntercomSettings.Label;
            IsLatching = sipDynamicIntercomSettings.IsLatching;
            _cloudHubService.UpdateButton(this);
        }
        public bool ForceLatched { get; set; }

        /// <summary>
        /// Three press behaviours apply: latching buttons invoke on key-down only, enforced
        /// latching also sets ForceLatched on key-down, and all other buttons invoke on press and
        /// cancel on release. In every case the release does nothing in the first two.
        /// </summary>
        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false,
            AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            // Key-up is ignored here, so a latched call is ended by another press, which reaches
            // the cancel path of Invoke.
            if (isLatching)
            {
                if(isKeyDown)
                    Invoke(IntercomInvokeMode.Invoke, InvokeSource.Hardware, audioDeviceTarget);
            }
            else if (_cloudHubService.ButtonStore.IsLatchingEnforced(CallType, isKeyDown, ForceLatched))
            {
                if (isKeyDown)
                {
                    // ForceLatched is passed to the enforcement check on later presses, and it
                    // stays set until UnLink clears it.
                    ForceLatched = true;
                    Invoke(IntercomInvokeMode.Invoke, InvokeSource.Hardware, audioDeviceTarget);
                }
            }
            else
            {//set momentary type button press behavior that follows the old guideline---> Buttons are triggered on Press and cancelled at Release.
                if (isKeyDown)
                {
                    Invoke(IntercomInvokeMode.Invoke, InvokeSource.Hardware,
                        audioDeviceTarget);
                    // Only a momentary key-down returns true; every other path returns false.
                    return true;
                }
                else
                {
                    // Release on a momentary button sends the Cancel mode, which cancels a pending
                    // request or forwards the cancel to the linked view model.
                    Invoke(IntercomInvokeMode.Cancel, InvokeSource.Hardware,
                        audioDeviceTarget);
                }
            }
            return false;
        }

        public ICommand TouchInvokeCommand { get; }
    }
}
