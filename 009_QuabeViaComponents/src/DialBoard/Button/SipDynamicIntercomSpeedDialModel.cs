/*
 * Backs one speed-dial button that places a SIP dynamic intercom call to a single target user,
 * built from a SipDynamicIntercomStaticButton record. Clicks, the invoke action and hardware
 * presses all end up in Invoke. Invoke runs its work on the dispatcher. It either starts a request
 * through the dynamic intercom service or, while a call view model is linked, forwards to that
 * view model's command. Linked, Request and IsRequesting make up the button's call state: Link and
 * UnLink reset it, and each set of IsRequesting pushes the button to the cloud hub service. A
 * non-null cancellation source marks a request still being awaited, and any invoke during that
 * time cancels it instead of acting.
 */
using System;
using System.Threading;
using System.Windows.Input;

using MineTra.Contracts;

using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Contracts;

using QuabeVia.Components.ButtonBoard.CloudHub.Buttons;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using QuabeVia.Components.DialBoard.ConnectionStrategy;

using Prism.Commands;
using Prism.Services.Dialogs;
using C9Logging.Contracts;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Connection;
using C9CallTypes.Intercom.Contracts.Services;

namespace QuabeVia.Components.DialBoard.Button
{
    public class SipDynamicIntercomSpeedDialModel : DialPadItem, ISipDynamicIntercomSpeedDialModel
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
        /// Set while a view model owns the active call; when non-null, Invoke forwards to its
        /// InvokeCommand instead of using the button's own request flow.
        /// </summary>
        private SipDynamicIntercomViewModel _linked;
        private bool _isRequesting;
        /// <summary>
        /// Non-null only while RequestSipIntercom is being awaited in Invoke; every later Invoke
        /// checks it first.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private ISipIntercomCallInfo _callInfo;

        public SipDynamicIntercomSpeedDialModel(ILogService logService,
                                                IDynamicIntercomService dynamicIntercomService,
                                                SipDynamicIntercomStaticButton button,
                                                IDialogService dialogService,
                                                ICloudHubService cloudHubService,
                                                IAudioDeviceManager audioDeviceManager,
                                                IUserInfoCacheService userInfoCacheService,
                                                IButtonStore buttonStore,
                                                IDispatcherProvider dispatcherProvider,
                                                IRestCallService restCallService,
                                                INotificationService notificationService,
                                                IUIClickModeService uiClickModeService)
        {
            _logService = logService;
            UIClickModeService = uiClickModeService;

            _dynamicIntercomService = dynamicIntercomService;

            // Turns the command parameter into an optional audio target: an AudioDeviceTarget
            // argument is passed through, and anything else, null included, leaves the target
            // null.
            InvokeAction = o => { AudioDeviceTarget? target = null; if (o is AudioDeviceTarget mode) { target = mode; } Invoke(IntercomInvokeMode.Originate, InvokeSource.Model, target); };
            ShowAdvancedSettingsCommand = new DelegateCommand(ShowAdvancedSettings);
            _dialogService = dialogService;
            _cloudHubService = cloudHubService;
            _buttonStore = buttonStore;
            _dispatcherProvider = dispatcherProvider;
            _restCallService = restCallService;
            _notificationService = notificationService;
            AudioDeviceManager = audioDeviceManager;
            UserInfo = userInfoCacheService.Value;
            // The target user is built once from the button record; User has no setter, so it
            // keeps these values for the life of the model.
            User = new DynamicIntercomUser
            {
                Id = button.userId,
                UserName = button.dialPlanTargetUserName,
                FirstName = button.dialPlanUserFirstName,
                LastName = button.dialPlanUserLastName,
                DialPlan = button.dialPlan,
                SbcIp = button.sbcAddress
            };

            // The reference number is the appearance id as text, so an appearanceId of 12 gives
            // "12".
            C9RefNum = button.appearanceId.ToString();
            IsLatching = button.latching;
            ButtonLabel = button.label;
        }

        public ICommand ShowAdvancedSettingsCommand { get; set; }

        public override bool CanSearchResultToggle
        {
            get { return true; }
        }

        public override string C9RefNum { get; }

        public override CallType CallType
        {
            get { return CallType.Intercom; }
        }

        public override ICloudHubButtonCacheItem GenerateCloudHubCache(ICloudHubService cloudHubService)
        {
            // The cache is synced against the given service before it is returned, so callers get
            // it already populated.
            var cache = new SipIntercomSpeedDialCloudHubButtonCache(this);

            cache.Sync(cloudHubService);

            return cache;
        }

        public override int SortPriority
        {
            get { return 2; }
        }

        public string Number { get; set; }
        /// <summary>
        /// UpdateButton runs on every set, even when the value is unchanged, so the cloud hub copy
        /// is refreshed each time.
        /// </summary>
        public bool IsRequesting
        {
            get { return _isRequesting; }
            set
            {
                SetProperty(ref _isRequesting, value);
                _cloudHubService.UpdateButton(this, false);
            }
        }

        public IAudioDeviceManager AudioDeviceManager { get; }

        public IDynamicIntercomService DynamicIntercomService
        {
            get { return _dynamicIntercomService; }
        }

        public ISipIntercomCallInfo Request
        {
            get { return _callInfo; }
            set { SetProperty(ref _callInfo, value); }
        }

        public DynamicIntercomUser User { get; }
        public UserInfo UserInfo { get; }

        public SipDynamicIntercomViewModel Linked
        {
            get { return _linked; }
            set { SetProperty(ref _linked, value); }
        }

        /// <summary>
        /// Hands the call over to a view model: the pending request flag and call info are cleared
        /// because the linked view model now drives Invoke.
        /// </summary>
        public void Link(SipDynamicIntercomViewModel sipIntercomViewModel)
        {
            Linked = sipIntercomViewModel;
            IsRequesting = false;
            Request = null;
        }

        /// <summary>
        /// Also clears ForceLatched, so a latch forced by HardwarePress ends together with the
        /// call.
        /// </summary>
        public void UnLink()
        {
            Linked = null;
            Request = null;
            ForceLatched = false;
            IsRequesting = false;
        }

        /// <summary>
        /// Returns at once when the service is not registered; otherwise queues the work on the
        /// dispatcher, so the state checks and changes below run on the dispatcher thread.
        /// </summary>
        public void Invoke(IntercomInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null)
        {
            if (!_dynamicIntercomService.Registered)
                return;

            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(async () =>
            {
                // A request is still being awaited, so this invoke, in either mode, only cancels
                // it and stops; the awaiting invoke's finally block then clears the field.
                if (_cancellationTokenSource != null)
                {
                    if (!_cancellationTokenSource.IsCancellationRequested)
                    {
                        _cancellationTokenSource.Cancel();
                        _cancellationTokenSource.Dispose();
                    }

                    return;
                }

                if (invokeMode == IntercomInvokeMode.Terminate)
                {
                    // BUTTON PERSPECTIVE
                    if (Linked == null)
                    {
                        // Without a linked view model, terminate only does anything when a request
                        // is pending and its call info has arrived; it goes through the button
                        // store with a no-op result handler.
                        if (IsRequesting && Request != null)
                        {
                            _buttonStore.OnConnectionStrategyInvoke<IntercomConnection, SipDynamicIntercomConnectionResult> (new SipDynamicIntercomConnectionRequest(Request, invokeMode, null, invokeSource)
                            {
                                ExecuteResult = r => { }
                            });
                        }
                    }
                    else // KEYPAD PERSPECTIVE
                    {
                        Linked.InvokeCommand.Execute(IntercomInvokeMode.Terminate);
                    }
                }
                else
                {
                    // BUTTON PERSPECTIVE
                    if (Linked == null)
                    {
                        // First originate: mark the button as requesting, create the cancellation
                        // source, then await the service, passing this model and the optional
                        // audio target.
                        if (!IsRequesting)
                        {
                            IsRequesting = true;
                            _cancellationTokenSource = new CancellationTokenSource();
                            try
                            {
                                await _dynamicIntercomService.RequestSipIntercom(User, invokeSource, this, audioDeviceTarget, _cancellationTokenSource);
                            }
                            catch
                            {
                                // A failed request clears IsRequesting and rethrows; a successful
                                // one leaves IsRequesting set for Link or UnLink to reset.
                                IsRequesting = false;
                                throw;
                            }
                            finally
                            {
                                // Cancels and disposes the source unless another invoke already
                                // did, then nulls it so the next invoke is not taken as a cancel.
                                if (!_cancellationTokenSource.IsCancellationRequested)
                                {
                                    _cancellationTokenSource.Cancel();
                                    _cancellationTokenSource.Dispose();
                                }
                                _cancellationTokenSource = null;
                            }
                        }
                        else
                        {
                            // A second originate while a request is up acts as a toggle: once call
                            // info exists, it is sent as a Terminate.
                            if (Request != null)
                            {
                                _buttonStore.OnConnectionStrategyInvoke<IntercomConnection, SipDynamicIntercomConnectionResult>(new SipDynamicIntercomConnectionRequest(Request, IntercomInvokeMode.Terminate, null, invokeSource)
                                {
                                    ExecuteResult = r => { }
                                });
                            }
                        }
                    }
                    else // KEYPAD PERSPECTIVE
                    {
                        // The audio target, possibly null, becomes the parameter of the linked
                        // view model's command.
                        Linked.InvokeCommand.Execute(audioDeviceTarget);
                    }
                }
            }));
        }

        public void ShowAdvancedSettings()
        {
            // The settings object receives this model and the services, so it can read the current
            // button values.
            var settings = new SipDynamicIntercomSettings(this, _cloudHubService, _restCallService, _notificationService);
            var parameters = new DialogParameters
            {
                { "settings", settings }
            };
            _logService.Kpi("Sip Dynamic Intercom Advanced Settings used");
            // The dialog is opened by the name "AdvancedSettings" with the settings under the key
            // "settings" and no close callback; a KPI entry is logged each time it opens.
            _dialogService.ShowDialog("AdvancedSettings", parameters, null);
        }

        public void ApplySettings(Settings settings)
        {
            // Settings of any other type are ignored; otherwise label and latching are copied over
            // and the button is pushed to the cloud hub.
            if (!(settings is SipDynamicIntercomSettings siLabSettings))
                return;

            ButtonLabel = siLabSettings.Label;
            IsLatching = siLabSettings.IsLatching;

            _cloudHubService.UpdateButton(this, false);
        }

        /// <summary>
        /// Set by HardwarePress when the button store enforces latching on a non-latching press,
        /// passed back into that check on later presses, and cleared by UnLink.
        /// </summary>
        public bool ForceLatched { get; set; }

        /// <summary>
        /// Returns true only for a key-down on the momentary path; every other path returns false.
        /// </summary>
        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            // Latching press: only key-down acts, and a second key-down toggles through Invoke's
            // own logic, so key-up is ignored.
            if (isLatching)
            {
                if (isKeyDown)
                    Invoke(IntercomInvokeMode.Originate, InvokeSource.Hardware, audioDeviceTarget);
            }
            else
            {
                // The button store decides from the call type, key state and ForceLatched whether
                // to treat this press as latching; if so, key-down sets ForceLatched and
                // originates, and key-up does nothing.
                if (_cloudHubService.ButtonStore.IsLatchingEnforced(CallType.Intercom, isKeyDown, ForceLatched))
                {
                    if (isKeyDown)
                    {
                        ForceLatched = true;
                        Invoke(IntercomInvokeMode.Originate, InvokeSource.Hardware, audioDeviceTarget);
                    }
                }
                else
                {
                    // Momentary press: holding the key originates and releasing it terminates, so
                    // a press and release gives Originate followed by Terminate.
                    if (isKeyDown)
                    {
                        Invoke(IntercomInvokeMode.Originate, InvokeSource.Hardware, audioDeviceTarget);

                        return true;
                    }
                    else
                    {
                        Invoke(IntercomInvokeMode.Terminate, InvokeSource.Hardware, audioDeviceTarget);
                    }
                }
            }

            return false;
        }
    }
}
