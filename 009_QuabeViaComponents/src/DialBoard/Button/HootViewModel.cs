/*
 * Abstract view model for a hoot button. It keeps the current and previous HootState and checks
 * every press before handing a HootConnectionRequest to the button store. Hardware presses and
 * Symphony calls both go through Invoke, which checks offline or reconnecting status, talker
 * permission, the talker limit and any preselected audio device. Only then does it start the
 * connection strategy, whose result callback connects or disconnects through the gateway.
 * DisplayState pushes state changes to the button board, activity list and cloud hub on the
 * dispatcher, and holds back a busy-to-idle change for the configured hang time. Subclasses supply
 * the state input, the talker list, the hoot type and log-off handling.
 */
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState.CallConnections;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Contracts;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using C9StateMachine;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MineTra.Contracts;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.RestCall;
using QuabeVia.Components.ButtonBoard.CloudHub.Buttons;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.RequestInvitation;
using Prism.Events;
using C9Logging.Contracts;
using C9CallTypes.Composite.Contracts;

namespace QuabeVia.Components.DialBoard.Button
{
    public abstract class HootViewModel : FocusableButtonViewModel, IHootViewModel
    {
        /// <summary>
        /// Starts unsignalled. DisplayState resets it before the hang-time wait, and a later state
        /// change sets it to end that wait early.
        /// </summary>
        private readonly ManualResetEvent _waitHandle = new ManualResetEvent(false);
        /// <summary>
        /// The pending hang-time wait task. It is null when no delayed refresh is queued, and the
        /// first continuation sets it back to null.
        /// </summary>
        private Task _task;

        /// <summary>
        /// Null until the first assignment; IsOffline treats a null state as offline.
        /// </summary>
        private HootState _state;

        public override IConnectionState ConnectionState
        {
            get { return State; }
        }

        protected HootViewModel(
            ILogService logService,
            IGatewayService gatewayService,
            IAudioControl audioControl,
            IButtonBoardService buttonBoardService,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IRefreshLoginService refreshLoginService,
            IAssemblyService assemblyService,
            IButtonStore buttonStore,
            IWaveFileExpirationManager waveFileExpiringTimer,
            IAudioDeviceManager audioDeviceManager,
            IInvitationService invitationService,
            IDispatcherProvider dispatcherProvider,
            ITaskFactory taskFactory,
            IProtobufService protobufService,
            IEventAggregator eventAggregator,
            INotificationService notificationService,
            IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService,
            ICloudHubService cloudHubService,
            IPaginationFloatManager paginationFloatManager,
            IUIClickModeService uiClickModeService
        ) : base(
            logService,
            gatewayService,
            audioControl,
            buttonBoardService,
            applicationSettingsCacheService,
            userPreferenceCacheService,
            refreshLoginService,
            assemblyService,
            buttonStore,
            waveFileExpiringTimer,
            audioDeviceManager,
            invitationService,
            dispatcherProvider,
            taskFactory,
            protobufService,
            eventAggregator,
            notificationService,
            buttonBoardPreferenceCacheService,
            cloudHubService,
            paginationFloatManager,
            uiClickModeService)
        {
        }


        public HootState State
        {
            get { return _state; }
            set
            {
                // An unchanged state is ignored, so the previous state, readiness, activity flag
                // and change notification update only on a real change.
                if (!FloatCacheExtensions.AreEqual(value, State))
                {
                    // The old value has to be captured before _state is overwritten, because it
                    // becomes the previous state used by WasBusy and GetPreviousState.
                    PreviousState = State;
                    TryUpdateIsReady(PreviousState, value);
                    CanAddIntoActivity = value.IsInActivities();
                    _state = value;
                    // Only ConnectionState is raised here; the change notification for State comes
                    // later, from DisplayState on the dispatcher.
                    RaisePropertyChanged(nameof(ConnectionState));
                }
            }
        }

        public override bool IsBusy
        {
            // Busy when any one of the three busy flags is set.
            get { return State.IsIBusy || State.IsAllBusy || State.IsUBusy; }
        }

        public override bool WasBusy
        {
            // False until a previous state has been recorded.
            get { return PreviousState != null && (PreviousState.IsIBusy || PreviousState.IsAllBusy || PreviousState.IsUBusy); }
        }

        public HootState PreviousState { get; set; }

        public override CallType CallType
        {
            get { return CallType.Hoot; }
        }

        public override int SortPriority
        {
            get { return 3; }
        }
        /// <summary>
        /// With 11 or more current talkers, an Active or UBusy button is refused. For example, 11
        /// talkers with state Active gives a fault notification and no connection, while 10 talkers
        /// lets the press go on.
        /// </summary>
        private const int MaximumTalkerCount = 11;

        public override IConnectionState GetCurrentState()
        {
            return State;
        }

        public override IConnectionState GetPreviousState()
        {
            return PreviousState;
        }

        public override bool GetPrivacy()
        {
            return false;
        }

        public override bool GetIsReadyForCallWell()
        {
            return State.IsCallWellReady();
        }

        /// <summary>
        /// Notifies the button store only on the rising edge, when the old state was not call-well
        /// ready and the new one is; losing readiness raises nothing.
        /// </summary>
        private void TryUpdateIsReady(IConnectionState oldState, IConnectionState newState)
        {
            var wasCallWellReady = oldState.IsCallWellReady();
            var isCallWellReady = newState.IsCallWellReady();

            if (wasCallWellReady != isCallWellReady && isCallWellReady)
            {
                ButtonStore.NotifyCallWellReady(this);
            }
        }

        public override bool IsOffline
        {
            get { return State?.IsOffline ?? true; }
        }

        public override ITraderButtonStateCache GenerateStateCache()
        {
            // Snapshot for the state cache, with the current State passed for both state
            // arguments, plus the label, volume, device type and priority.
            return new TraderButtonStateCache<HootState>(State, State, ButtonLabel, GetVolume(), AudioDeviceType, false, Priority, this, false);
        }

        /// <summary>
        /// With latching, only key-down acts: it sends Talk, and key-up does nothing. Without
        /// latching, key-down sends Talk and returns true, and key-up sends Listen. Every path
        /// other than non-latching key-down returns false.
        /// </summary>
        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            if (isLatching)
            {
                if (isKeyDown)
                {
                    Invoke(CompositeInvokeMode.Talk, InvokeSource.HardwareButton, audioDeviceTarget);
                }
            }
            else
            {
                if (isKeyDown)
                {
                    Invoke(CompositeInvokeMode.Talk, InvokeSource.HardwareButton, audioDeviceTarget);
                    return true;
                }

                Invoke(CompositeInvokeMode.Listen, InvokeSource.HardwareButton, audioDeviceTarget);
            }

            return false;
        }

        public virtual void Invoke(CompositeInvokeMode invokeMode, InvokeSource invokeSource,
            AudioDeviceTarget? audioDeviceTarget = null)
        {
            // Don't allow at any time when offline or left if Offline state isn't cleared yet
            if (State.IsOffline || GatewayService.Reconnecting)
            {
                return;
            }

            // Uses the hoot default device when no target is given; a preselected handset or
            // microphone below can replace it.
            var device = !audioDeviceTarget.HasValue
                   ? AudioDeviceManager.GetDefaultDevice(CallType.Hoot)
                   : audioDeviceTarget;

            // A non-talker gets a notification and a banner but no return here; the check after
            // the device selection ends that path.
            if (!Button.IsTalker)
            {
                NotificationService.Publish("Engaging the Hoot is only available for Talkers", NotificationLevel.Fault, true);
                CloudHubService.ShowBanner("Not a Talker. Hoots are available for Talkers only.",NotificationLevel.Fault, true);
            }
            else
            {
                // The talker limit blocks only buttons that are Active or UBusy; other states go
                // on to device selection.
                if (GetCurrentTalkers().Count() >= MaximumTalkerCount)
                {
                    if (State.IsActive || State.IsUBusy)
                    {
                        NotificationService.Publish("Maximum number of Hoot talkers currently speaking.", NotificationLevel.Fault, true);
                        AudioDeviceManager.ReleaseDevicePreselect();
                        return;
                    }
                } 
                
                // Preselection is checked in order: left handset, right handset, then microphone,
                // and only the first preselected one counts. If that device is not Identified, the
                // code publishes a fault, clears the preselection and returns without connecting.
                if (AudioDeviceManager.IsLeftHandsetPreselected)
                {
                    if (AudioDeviceManager.LeftHandset?.IsUsable == DeviceUsableMode.Identified)
                    {
                        device = AudioDeviceTarget.Left;
                    }
                    else
                    {
                        NotificationService.Publish("Hoot cannot be used without a left handset set up.", NotificationLevel.Fault, true);
                        AudioDeviceManager.ReleaseDevicePreselect();
                        return;
                    }
                } else if (AudioDeviceManager.IsRightHandsetPreselected)
                {
                    if (AudioDeviceManager.RightHandset?.IsUsable == DeviceUsableMode.Identified)
                    {
                        device = AudioDeviceTarget.Right;
                    }
                    else
                    {
                        NotificationService.Publish("Hoot cannot be used without a right handset set up.", NotificationLevel.Fault, true);
                        AudioDeviceManager.ReleaseDevicePreselect();
                        return;
                    }
                } else if (AudioDeviceManager.IsMicrophonePreselected)
                {
                    if (AudioDeviceManager.Microphone?.IsUsable == DeviceUsableMode.Identified)
                    {
                        device = AudioDeviceTarget.Headset;
                    }
                    else
                    {
                        NotificationService.Publish("Hoot cannot be used without a microphone set up.", NotificationLevel.Fault, true);
                        AudioDeviceManager.ReleaseDevicePreselect();
                        return;
                    }
                }
            }

            // A device value of -1, or a button that is not a talker, clears any preselection and
            // stops before a connection request is made.
            if (device == (AudioDeviceTarget)(-1) || !Button.IsTalker)
            {
                AudioDeviceManager.ReleaseDevicePreselect();
                return;
            }
             
            ButtonStore.OnConnectionStrategyInvoke<HootConnection, HootConnectionResult>(
                new HootConnectionRequest(this, invokeMode, device)
                {
                    ExecuteResult = r =>
                    {
                        // A result with a device to connect records the call start time and passes
                        // true with that device. Otherwise the gateway gets false with the
                        // incoming hoot device.
                        if (r.ToConnect != null)
                        {
                            CallDurationStartTime = DateTime.Now;

                            GatewayService.LargehootConnect(Button, true, r.ToConnect.Device);
                        }
                        else
                        {
                            GatewayService.LargehootConnect(Button, false, AudioDeviceManager.IncomingHootDevice);
                        }
                    }
                });
        }
         

        public void SymphonyInvoke(CompositeInvokeMode invokeMode, AudioDeviceTarget? audioDeviceTarget = null)
        {
            // Goes through the same checks as a UI or hardware press, with the source recorded as
            // Symphony.
            Invoke(invokeMode, InvokeSource.Symphony, audioDeviceTarget);
        }

        public AudioDeviceTarget PreviousAudioDevice { get; set; }

        /// <summary>
        /// Active marks the device as not in use. Any state other than Active, Offline or Invalid
        /// marks it in use, and Offline or Invalid leave both flags unchanged.
        /// </summary>
        protected void SetDeviceInUse(HootState state, HootState oldState)
        {
            if (state.Equals(HootState.Active))
            {
                DeviceInUse = false;
                AudioDeviceManager.ActiveHootConnection = false;
                

            }

            if (!state.Equals(HootState.Active) && !state.Equals(HootState.Offline) && !state.Equals(HootState.Invalid))
            {
                DeviceInUse = true;
                AudioDeviceManager.ActiveHootConnection = true; 
            }

            // When leaving Offline or Active, the current State property (not the state argument)
            // is checked for UBusy, and an unusable device then raises a device-failure
            // notification.
            if (oldState.IsOffline || oldState.IsActive)
            {
                if (State.IsUBusy)
                {
                    if (!AudioDeviceManager.IsDeviceUsable(AudioDeviceType))
                    {
                        AudioDeviceManager.UpdateNotificationsDeviceFailed(AudioDeviceType, true);
                    }
                }
            }
        }

        public abstract void ChannelizedWaveFileExpired(AudioDeviceTarget device, string filename);

        protected void DisplayState(IConnectionState oldState, IConnectionState newState)
        {
            // Either state being null skips the whole refresh.
            if (oldState == null || newState == null)
            {
                return;
            }

            DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A change from UBusy to idle is delayed. The background wait lasts the hang time
                // in milliseconds, so a hang time of 3 seconds waits 3000 ms unless the handle is
                // set first. The continuation is scheduled on the dispatcher's synchronization
                // context, which is current inside BeginInvoke.
                if (oldState.IsConnectionStateUBusy && newState.IsConnectionStateIdle)
                {
                    _waitHandle.Reset();
                    _task = Task.Factory.StartNew(() => _waitHandle.WaitOne((int)ButtonBoardPreferenceCacheService.ButtonBoard.RxActivityHangTimeSec * 1000))
                        .ContinueWith(_ =>
                        {
                            SetButtonBoard(newState, oldState);
                            RaisePropertyChanged(nameof(State));
                            TryUpdateActivitiesList(oldState, newState);
                            CloudHubService.UpdateButton(this);
                            _task = null;
                        }, TaskScheduler.FromCurrentSynchronizationContext()); 
                }
                else
                {
                    // While a delayed refresh is pending, setting the handle ends the wait early.
                    // This change is queued as another continuation of the same task, so it runs
                    // after the wait ends rather than ahead of the delayed idle refresh.
                    if (_task != null)
                    {
                        _waitHandle.Set();
                        _task.ContinueWith(_ =>
                        {
                            SetButtonBoard(newState, oldState);
                            RaisePropertyChanged(nameof(State));
                            CloudHubService.UpdateButton(this);
                            TryUpdateActivitiesList(oldState, newState);
                            CloudHubService.UpdateButton(this);
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                    }
                    else
                    {
                        // With no delayed refresh pending, the change is applied at once.
                        SetButtonBoard(newState, oldState);
                        RaisePropertyChanged(nameof(State));
                        CloudHubService.UpdateButton(this);
                        TryUpdateActivitiesList(oldState, newState);
                    }
                }

            }));
        }

        public abstract void SetState(HootState newState, SocketObject socketObject);

        private void SetButtonBoard(IConnectionState newState, IConnectionState oldState)
        {
            // Only LargeHootViewModel instances update the button board. The update sends the
            // current State property and ignores the newState argument.
            if (this is LargeHootViewModel)
            {
                ButtonBoardService.UpdateButton(C9RefNum, State, oldState, ButtonLabel, Volume, AudioDeviceType, false, false, false);
            }
        }
 
        /// <summary>
        /// CanAddIntoActivity is always refreshed, but the float manager is called only when
        /// floating is allowed and membership in the activity list flips.
        /// </summary>
        private void TryUpdateActivitiesList(IConnectionState oldState, IConnectionState newState)
        {
            var wasInActivities = oldState.IsInActivities();
            var isInActivities = newState.IsInActivities();
            CanAddIntoActivity = newState.IsInActivities();
            if (AllowFloat && wasInActivities != isInActivities)
            {
                PaginationFloatManager.SetItem(this, isInActivities);
            }
        }

        public abstract HootType HootType { get; }
        protected abstract IEnumerable<string> GetCurrentTalkers();

        public override ICloudHubButtonCacheItem GenerateCloudHubCache(ICloudHubService cloudHubService)
        {
            // The cache is synced with the given service before it is returned.
            HootCloudHubButtonCache cloudHubButtonCache = new HootCloudHubButtonCache(this);
            cloudHubButtonCache.Sync(cloudHubService);
            return cloudHubButtonCache;
        }

        public abstract void OnLogOff();
    }
}
