/*
 * Keeps the three logical audio devices (Microphone, LeftHandset, RightHandset), the current lists
 * of system input and output endpoints, and the per-call-type default targets, and writes user
 * choices back to the selected audio profile. Device-change events from the event aggregator feed
 * one subject, which is filtered, throttled and then turned into a dispatcher-side refresh that
 * re-reads the endpoints, lets the audio profile service reconcile the profile, and raises
 * OnDeviceChanged. OnLogin opens that path through _isLoggedIn and hooks the profile-save and
 * gateway device-state handlers; OnLogOff unhooks them and clears the device items. A mutually
 * exclusive set of flags (three device preselections plus hold ring-down, transfer and conference)
 * decides which device a new call uses before the profile defaults apply.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Windows.Input;
using System.Threading.Tasks;
using C9CallTypes.Hoot;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Pbx.Contracts.Services;
using C9CallTypes.TvAudio.Contracts;
using C9CloudHub.Contracts.Audio;
using ICloudHubDeviceService = C9CloudHub.Contracts.Audio.ICloudHubDeviceService;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using C9StateMachine;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Events;
using C9UsbLibrary.Universal;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using DrameNix.Common.Concurrency;
using DrameNix.Common.UserInterfaceControl;

namespace QuabeVia.Components.Settings.AudioWizardNew
{
    /// <summary>
    /// The constructor registers this instance with the sound player, the CloudHub device service,
    /// the volume service and the exclusivity service, so those services hold it and call back into
    /// it.
    /// </summary>
    public class AudioDeviceManager : BindableBase, IAudioDeviceManager, IDisposable
    {
        private readonly ILogService _logService;
        private readonly IAudioControl _audioControl;
        private readonly IAudioService _audioService;
        private readonly ICloudHubService _cloudHubService;

        /// <summary>
        /// Single funnel for every device-change signal. A null value means "something changed"
        /// without naming a USB device. It is disposed in Dispose, after the throttled subscription
        /// built on it.
        /// </summary>
        private readonly Subject<DeviceInfo> _deviceChangedObservable = new Subject<DeviceInfo>();

        /// <summary>
        /// Callbacks added through OnPreselectedDeviceChanged and run by RaisePreSelectionChanged
        /// in the order they were added. Entries are only ever added.
        /// </summary>
        private readonly IList<Action<AudioDeviceTarget>> _preselectedDeviceChangedActions;

        /// <summary>
        /// Handle of the throttled refresh subscription; disposing it stops device events from
        /// starting refreshes.
        /// </summary>
        private readonly IDisposable _throttleDisable;

        /// <summary>
        /// These five flags and the three preselection flags form one exclusive group: setting any
        /// of them to true clears the others through their fields.
        /// </summary>
        private bool _holdRingDown;
        private bool _isLeftHandsetToggled;
        private bool _isMicrophoneToggled;
        private bool _isRightHandsetToggled;
        private bool _transfer;
        private bool _conference;
        /// <summary>
        /// Set by OnLogin and cleared by OnLogOff. The throttle filter reads it, so device events
        /// before login or after logoff are dropped, and OnLogin uses it to attach its handlers
        /// only once per session.
        /// </summary>
        private bool _isLoggedIn;

        /// <summary>
        /// Stored per-call-type defaults. The public getters report Microphone instead while
        /// TempDisableHandset is true, but these stored values are kept and come back when it is
        /// cleared.
        /// </summary>
        private AudioDeviceTarget _pbxDefaultDevice;
        private AudioDeviceTarget _hootDefaultDevice;
        private AudioDeviceTarget _shoutDownDefaultDevice;
        private AudioDeviceTarget _ringDownDefaultDevice;
        private AudioDeviceTarget _intercomDefaultDevice;
        private AudioDeviceTarget _cloudDialToneDefaultDevice;
        /// <summary>
        /// Plain field with no change notification; it is the target the error tone plays on and
        /// the "old" value handed to the sound player when the selection changes.
        /// </summary>
        private AudioDeviceTarget _notificationDevice;
        private IAudioItem _microphone;
        private IAudioItem _leftHandset;
        private IAudioItem _rightHandset;
        private IAudioItem _selectedNotificationDevice;
        private ObservableCollection<IAudioItem> _notificationDevices;
        private ObservableCollection<IWindowAudioDeviceAdapter> _inputDevices;
        private ObservableCollection<IWindowAudioDeviceAdapter> _outputDevices;
        /// <summary>
        /// Starts at Unknown; only EvaluatePreselectedDevice changes it, and each real change is
        /// passed on to the CloudHub service.
        /// </summary>
        private AudioDeviceTarget _preselectedDevice = AudioDeviceTarget.Unknown;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IC9DeviceManager _c9DeviceManager;
        private readonly ISoundPlayer _soundPlayer;
        private readonly INotificationService _notificationService;
        private readonly IGatewayService _gatewayService;
        private readonly IContainerProvider _containerProvider;
        private bool _tempDisableHandset;
        /// <summary>
        /// Resolved from the container on first need (TempDisableHandset setter or
        /// RefreshHootGatewayDevice) rather than injected. ResetRhsSelectedDeviceToDefault uses it
        /// without resolving, so one of those must have run first.
        /// </summary>
        private IButtonStore _buttonStore;
        private readonly ITaskFactory _taskFactory;
        private readonly IUserInterfaceControlService _userInterfaceControlService;
        private readonly IAudioProfileService _audioProfileService;
        private IAudioItem _selectedIncomingCallDevice;
        private AudioDeviceTarget _incomingCallDevice;
        private ObservableCollection<IAudioItem> _incomingCallDevices;
        private AudioDeviceTarget _tvAudioDefaultDevice;
        private IAudioItem _selectedIncomingHootDevice;
        private AudioDeviceTarget _incomingHootDevice;
        private bool _activeHootConnection;

        public IAudioDeviceVolumeService AudioDeviceVolumeService { get; }
        public IBusyLightService BusyLightService { get; }

        /// <summary>
        /// Raised by DeviceInUseChanged with the reference of the connection that now holds a
        /// device.
        /// </summary>
        public event Action<string> OnDeviceInUseChanged;

        /// <summary>
        /// Copies the source item's MicLevel to each other logical device whose input is the same
        /// endpoint, or the same physical device listed once as the system default. Example: source
        /// Microphone input "Headset", LeftHandset input "Default - Headset" that is the system
        /// default; stripping gives "Headset" on both sides, so LeftHandset takes the microphone's
        /// level. RightHandset takes part only when EnableExtraDevice is true, because the
        /// candidates come from GetNotificationDevices.
        /// </summary>
        public void SyncInputMicLevel(IAudioItem source)
        {
            // Without a source input there is nothing to compare against, so no level is copied.
            if (source == null || source.Input == null)
            {
                return;
            }

            foreach (var audioItem in GetNotificationDevices().Where(d => d.DeviceDestination != source.DeviceDestination))
            {
                if (audioItem.Input != null && ( // Check if the input device is the same or if they are from the same underlying device
                        audioItem.Input.Equals(source.Input) ||
                        GetUnderlyingDeviceWhenWindowsDefault(audioItem.Input) == GetUnderlyingDeviceWhenWindowsDefault(source.Input)))
                {
                    audioItem.MicLevel = source.MicLevel;
                }
            }
        }

        /// <summary>
        /// For a system-default endpoint the "Default - " text is removed so its name matches the
        /// plain entry of the same device; Replace removes every occurrence, not only a leading
        /// one. Other endpoints keep their name unchanged.
        /// </summary>
        private string GetUnderlyingDeviceWhenWindowsDefault(IWindowAudioDeviceAdapter device) =>
            device.IsSystemDefault
                ? device.Name.Replace("Default - ", "")
                : device.Name;

        /// <summary>
        /// While true, every default-device getter and GetDefaultDevice answer Microphone. The
        /// follow-up work runs only when SetProperty reports a real change, so setting the same
        /// value twice does nothing.
        /// </summary>
        public bool TempDisableHandset
        {
            get => _tempDisableHandset;
            set
            {
                if (SetProperty(ref _tempDisableHandset, value))
                {
                    LeftHandset.UpdateTempDisable();
                    RightHandset.UpdateTempDisable();

                    // The default-device getters depend on this flag but their backing fields did
                    // not change, so bindings must be told to read them again.
                    RaisePropertyChanged(nameof(PbxDefaultDevice));
                    RaisePropertyChanged(nameof(ShoutDownDefaultDevice));
                    RaisePropertyChanged(nameof(RingDownDefaultDevice));
                    RaisePropertyChanged(nameof(IntercomDefaultDevice));
                    RaisePropertyChanged(nameof(HootDefaultDevice));
                    RaisePropertyChanged(nameof(CloudDialToneDefaultDevice));
                    RaisePropertyChanged(nameof(TvAudioDefaultDevice));

                    // The button store is fetched lazily here the first time the flag changes.
                    if (_buttonStore == null)
                    {
                        _buttonStore = _containerProvider.Resolve<IButtonStore>();
                    }

                    // Only turning the flag on closes the handset dial pad; turning it off leaves
                    // the dial pad as it is.
                    if (value)
                    {
                        _buttonStore.TryCloseHandsetDialPad();
                    }
                }
            }
        }

        public IDeviceExclusivityService DeviceExclusivityService { get; }

        /// <summary>
        /// Tells the CloudHub service whether the microphone is on a CloudHub mic: true only when
        /// InputDevices holds a CloudHub microphone endpoint and this item's input is flagged as
        /// one. Items other than the microphone return without informing the service.
        /// </summary>
        public void UpdateCloudHubMicStorage(IAudioItem mic)
        {
            if (mic.DeviceDestination != AudioDeviceTarget.Microphone)
            {
                return;
            }

            // TryGetValue is used only as a presence check; the found endpoint is discarded.
            var hasCloudHubMic = _c9DeviceManager.GetCloudHubAudioDevices(InputDevices)
                .TryGetValue(AudioDeviceTarget.Microphone, out _);

            _cloudHubService.UpdateMicInputSetToCloudHub(hasCloudHubMic && (mic.Input?.IsCloudHubMic ?? false));
        }

        /// <summary>
        /// Stores the dependencies, wires the device-change pipeline and the SelectDevice handler,
        /// resets the notification and incoming targets to Unknown, and registers with the four
        /// services last, after every field is assigned, so any call they make back finds the
        /// instance set up.
        /// </summary>
        public AudioDeviceManager(ILogService logService,
            IAudioControl audioControl,
            IAudioService audioService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IEventAggregator eventAggregator,
            IDispatcherProvider dispatcherProvider,
            IDeviceExclusivityService deviceExclusivityService,
            ICloudHubService cloudHubService,
            IC9DeviceManager c9DeviceManager,
            ISoundPlayer soundPlayer,
            IAudioDeviceVolumeService audioDeviceVolumeService,
            ICloudHubDeviceService cloudHubDeviceService,
            INotificationService notificationService,
            IGatewayService gatewayService,
            IContainerProvider containerProvider,
            ITaskFactory taskFactory,
            IUserInterfaceControlService userInterfaceControlService,
            IAudioProfileService audioProfileService,
            IBusyLightService busyLightService)
        {
            _logService = logService;
            _audioControl = audioControl;
            _audioService = audioService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _dispatcherProvider = dispatcherProvider;
            DeviceExclusivityService = deviceExclusivityService;
            _cloudHubService = cloudHubService;
            _c9DeviceManager = c9DeviceManager;
            _soundPlayer = soundPlayer;
            AudioDeviceVolumeService = audioDeviceVolumeService;
            BusyLightService = busyLightService;
            _notificationService = notificationService;
            _gatewayService = gatewayService;
            _taskFactory = taskFactory;
            _userInterfaceControlService = userInterfaceControlService;
            _audioProfileService = audioProfileService;
            _containerProvider = containerProvider;
            // True by default and reset to true on logoff; when false, GetInputDevices and
            // GetOutputDevices leave out CloudHub endpoints.
            IncludeCloudHubDevices = true;

            // Bound to the settings screen; OnSetC9Devices chooses between CloudHub and other C9
            // endpoints.
            ResetC9DevicesCommand = new DelegateCommand(OnSetC9Devices);
            _preselectedDeviceChangedActions = new List<Action<AudioDeviceTarget>>();

            // May be duplicates from fleeting device
            eventAggregator.GetEvent<UsbDeviceChanged>()
                .Subscribe(info => _deviceChangedObservable.OnNext(info));

            // Enable/disable events carry no device, so null is pushed and only the login check in
            // the filter applies to them.
            eventAggregator.GetEvent<UsbDeviceEnabledDisabled>()
                .Subscribe(nothing => _deviceChangedObservable.OnNext(null));

            eventAggregator.GetEvent<AudioDeviceChanged>()
                .Subscribe(() =>
                {
                    _deviceChangedObservable.OnNext(null);
                });

            // Only device events with non-zero vendor and product ids, not from the hub and while
            // logged in start a refresh. The null events pushed by the enabled/disabled and
            // audio-changed subscriptions also start a refresh while logged in.
            _throttleDisable = _deviceChangedObservable
                .Where(d => 
                                (d == null || (
                                d.ProductId != 0 && 
                                d.VendorId != 0 && 
                                !_c9DeviceManager.IsCloudHubDevice(d))) &&
                                _isLoggedIn)
                .Throttle(TimeSpan.FromMilliseconds(3000))
                .Subscribe(deviceInfo =>
                {
                    // Throttle emits only after 3000 ms with no further qualifying event, so a
                    // burst such as five plug events within two seconds yields one refresh, about
                    // three seconds after the last. The callback arrives off the UI thread, which
                    // is why the refresh work is marshalled to the dispatcher.
                    RefreshDeviceOnUsbChanged();
                });

            // Maps deviceType 0, 1, 2 to Microphone, LeftHandset, RightHandset. Each usable device
            // gets true if it is the chosen one and false otherwise; unusable devices keep their
            // flag. Example: deviceType 1 with all three usable gives Mic false, Left true, Right
            // false. Any other value clears every usable device's flag.
            eventAggregator.GetEvent<SelectDevice>()
                .Subscribe(deviceType =>
                {
                    if (Microphone?.IsUsable == DeviceUsableMode.UsableNow)
                    {
                        IsMicrophonePreselected = deviceType == 0;
                    }

                    if (LeftHandset?.IsUsable == DeviceUsableMode.UsableNow)
                    {
                        IsLeftHandsetPreselected = deviceType == 1;
                    }

                    if (RightHandset?.IsUsable == DeviceUsableMode.UsableNow)
                    {
                        IsRightHandsetPreselected = deviceType == 2;
                    }
                });

            // Real targets are set later by InitializeNotificationAndIncomingCallDevice.
            NotificationDevice = AudioDeviceTarget.Unknown;

            IncomingCallDevice = AudioDeviceTarget.Unknown;
            IncomingHootDevice = AudioDeviceTarget.Unknown;

            soundPlayer.RegisterAudioDeviceManager(this);
            cloudHubDeviceService.RegisterAudioDeviceManager(this);
            AudioDeviceVolumeService.InitAudioDeviceManager(this);
            DeviceExclusivityService.RegisterAudioDeviceManager(this);
        }

        /// <summary>
        /// Gateway details "mic" mark only the input as failed, "spk" only the output, "both" mark
        /// both, and any other text clears both flags. The engine's Speaker device maps to the
        /// Microphone item; device values other than the three listed are ignored. Attached in
        /// OnLogin and detached in OnLogOff.
        /// </summary>
        private void OnGatewayEventDeviceAvailabilityChange(AudioDeviceStateChange state)
        {
            bool isInputUnusable = state.Details == "mic" || state.Details == "both";
            bool isOutputUnusable = state.Details == "spk" || state.Details == "both";
            switch (state.Device)
            {
                case WebRtcEngineDevice.Speaker:
                    Microphone.HasInputDeviceFailure = isInputUnusable;
                    Microphone.HasOutputDeviceFailure = isOutputUnusable;
                    break;
                case WebRtcEngineDevice.LeftHandSet:
                    LeftHandset.HasInputDeviceFailure = isInputUnusable;
                    LeftHandset.HasOutputDeviceFailure = isOutputUnusable;
                    break;
                case WebRtcEngineDevice.RightHandSet:
                    RightHandset.HasInputDeviceFailure = isInputUnusable;
                    RightHandset.HasOutputDeviceFailure = isOutputUnusable;
                    break;
            }
        }

        public bool IncludeCloudHubDevices { get; set; }

        /// <summary>
        /// Queued on the dispatcher. The endpoint lists are re-read first so the profile service
        /// reconciles against the current lists, and listeners are notified last with the resulting
        /// devices.
        /// </summary>
        private void RefreshDeviceOnUsbChanged() =>
            _dispatcherProvider.Dispatcher.BeginInvoke(() =>
            {
                RefreshAudioDevices();
                _audioProfileService.HandleUsbEventChange(
                    _audioProfileService.AudioProfileStore.SelectedAudioProfile, 
                    this, 
                    InputDevices, 
                    OutputDevices);
                NotifyDeviceChanged();
            });

        /// <summary>
        /// Publishes a "not detected" error for a logical device that is not usable now, with a
        /// link to settings and, on request, an error tone on the current notification device at
        /// 75. If the device is usable again, matching messages are removed instead. Unknown
        /// returns first because GetLogicalDevice throws for it.
        /// </summary>
        public void UpdateNotificationsDeviceFailed(AudioDeviceTarget deviceTarget, bool playErrorTone = false)
        {
            if (deviceTarget == AudioDeviceTarget.Unknown) return;

            var audioItem = GetLogicalDevice(deviceTarget);
            if (audioItem == null) return;

            // The same heading is the published message and the match key for removal, which uses
            // Contains.
            var messageFailureHead = $"{deviceTarget.ToLongString()} not detected";

            if (audioItem.IsUsable == DeviceUsableMode.UsableNow)
            {
                // The removal is queued on the dispatcher, so it happens after this method has
                // returned.
                _dispatcherProvider.Dispatcher.BeginInvoke(() =>
                {
                    // Remove any pending call out deferred messages for the device and replace with this one (current) instead
                    _notificationService.PendingNotificationItems.RemoveAll(x => x.Message.Contains(messageFailureHead));
                    _notificationService.NotificationItemList.RemoveAll(x => x.Message.Contains(messageFailureHead));
                });

                return;
            }

            // With the extra device turned off a missing right handset is expected, so no failure
            // is reported for it.
            if (audioItem.DeviceDestination == AudioDeviceTarget.RightHandset && !EnableExtraDevice) return;

            if (playErrorTone)
            {
                _soundPlayer.QuickPlay("ErrorTone", RingCadence.One, 75f, _notificationDevice);
            }

            _notificationService.Publish(messageFailureHead, "Manage Audio Devices", ".", () =>
            {
                _userInterfaceControlService.OpenSettings();
            }, NotificationLevel.Error);
        }

        /// <summary>
        /// Asks the audio service to refresh only the items that are usable now; a null item is
        /// skipped by the null-conditional check.
        /// </summary>
        public void RefreshDeviceOnCloudHubConnect()
        {
            if (Microphone?.IsUsable == DeviceUsableMode.UsableNow) _audioService.RefreshShoutdownPrimary();
            if (LeftHandset?.IsUsable == DeviceUsableMode.UsableNow) _audioService.RefreshDeviceLeft();
            if (RightHandset?.IsUsable == DeviceUsableMode.UsableNow) _audioService.RefreshDeviceRight();
        }

        /// <summary>
        /// Takes the same refresh path as the throttled USB events, but at once, bypassing both the
        /// throttle and the login check.
        /// </summary>
        public void DiagnosticAudioDeviceRefresh() => RefreshDeviceOnUsbChanged();

        public IAudioProfileService AudioProfileService => _audioProfileService;

        /// <summary>
        /// Replaces both collections with new instances rather than changing them in place, so
        /// bindings receive PropertyChanged for the properties. The endpoint names and GUIDs are
        /// logged, and OnAudioDevicesRefreshed receives the new instances.
        /// </summary>
        public void RefreshAudioDevices()
        {
            InputRefresh();
            OutputRefresh();

            var builder = new StringBuilder();
            builder.AppendLine("AudioDeviceSetup: Trader Device Refresh:");
            builder.AppendLine($"Input Devices: {string.Join(", ", InputDevices.Select(d => $"[{d.Name}, {d.Guid}]"))}");
            builder.AppendLine($"Output Devices: {string.Join(", ", OutputDevices.Select(d => $"[{d.Name}, {d.Guid}]"))}");

            _logService.Log(LogLevel.Info, builder.ToString());
            OnAudioDevicesRefreshed?.Invoke(InputDevices, OutputDevices);
        }

        /// <summary>
        /// This class only clears these items (in OnLogOff). Several members such as
        /// AllDevicesSetToC9, SetCloudHubDevices and UpdateUserPreferenceWithSelectedProfile read
        /// them without null checks, so those paths need the items set after login.
        /// </summary>
        public IAudioItem Microphone
        {
            get => _microphone;
            set
            {
                SetProperty(ref _microphone, value);
            }
        }

        public IAudioItem LeftHandset
        {
            get => _leftHandset;
            set
            {
                SetProperty(ref _leftHandset, value);
            }
        }

        public IAudioItem RightHandset
        {
            get => _rightHandset;
            set
            {
                SetProperty(ref _rightHandset, value);
            }
        }

        public ObservableCollection<IWindowAudioDeviceAdapter> InputDevices
        {
            get => _inputDevices;
            set => SetProperty(ref _inputDevices, value);
        }

        public ObservableCollection<IWindowAudioDeviceAdapter> OutputDevices
        {
            get => _outputDevices;
            set => SetProperty(ref _outputDevices, value);
        }

        /// <summary>
        /// On a real change to a different destination: the sound player gets the old and new
        /// target (before NotificationDevice is overwritten, so it still sees the old one), the new
        /// target is stored, the profile's RingerLogicalDevice is set to its int value, and the
        /// profile is marked dirty and saved. Null, or an item with the same destination, is stored
        /// without touching the profile.
        /// </summary>
        public IAudioItem SelectedNotificationDevice
        {
            get => _selectedNotificationDevice;
            set
            {
                if (SetProperty(ref _selectedNotificationDevice, value) && value != null && value.DeviceDestination != NotificationDevice)
                {
                    _soundPlayer.SetNotificationDevice(NotificationDevice, value.DeviceDestination);
                    NotificationDevice = value.DeviceDestination;

                    _audioProfileService.AudioProfileStore.SelectedAudioProfile.RingerLogicalDevice = (int)NotificationDevice;
                    _audioProfileService.AudioProfileStore.CheckIfDirty();
                    _audioProfileService.AudioProfileStore.AutoSave();
                }
            }
        }

        /// <summary>
        /// Private setter reached only through EvaluatePreselectedDevice; the CloudHub service
        /// hears only real changes because SetProperty gates the call.
        /// </summary>
        public AudioDeviceTarget PreSelectedDevice
        {
            get => _preselectedDevice;
            private set
            {
                if (SetProperty(ref _preselectedDevice, value))
                {
                    _cloudHubService.UpdatePreSelectedDevice(value);
                }
            }
        }

        /// <summary>
        /// Only the three logical devices can be usable; Unknown or any other target gives false.
        /// </summary>
        public bool IsDeviceUsable(AudioDeviceTarget deviceTarget)
        {
            switch (deviceTarget)
            {
                case AudioDeviceTarget.Microphone:
                    return Microphone?.IsUsable == DeviceUsableMode.UsableNow;
                case AudioDeviceTarget.LeftHandset:
                    return LeftHandset?.IsUsable == DeviceUsableMode.UsableNow;
                case AudioDeviceTarget.RightHandset:
                    return RightHandset?.IsUsable == DeviceUsableMode.UsableNow;
            }

            return false;
        }

        /// <summary>
        /// The early return on an unchanged value prevents repeated logging and repeated callbacks.
        /// Turning it on clears the other five flags through their fields, so their setters' side
        /// effects do not run; only PropertyChanged is raised for them. The callbacks then get
        /// Microphone (or Unknown when turned off) and PreSelectedDevice is recomputed. Example:
        /// Left on, then Mic set true, leaves Left false and PreSelectedDevice Microphone.
        /// </summary>
        public bool IsMicrophonePreselected
        {
            get => _isMicrophoneToggled;
            set
            {
                if (_isMicrophoneToggled == value)
                {
                    return;
                }

                SetProperty(ref _isMicrophoneToggled, value);

                _logService.Info($"Updating _isMicrophoneToggled={_isMicrophoneToggled}");

                if (value)
                {
                    _isLeftHandsetToggled = false;
                    _isRightHandsetToggled = false;
                    _holdRingDown = false;
                    _transfer = false;
                    _conference = false;

                    RaisePropertyChanged(nameof(IsLeftHandsetPreselected));
                    RaisePropertyChanged(nameof(IsRightHandsetPreselected));
                    RaisePropertyChanged(nameof(HoldRingDown));
                    RaisePropertyChanged(nameof(Transfer));
                    RaisePropertyChanged(nameof(Conference));
                }

                RaisePreSelectionChanged(value ? AudioDeviceTarget.Microphone : AudioDeviceTarget.Unknown);
                EvaluatePreselectedDevice();
            }
        }

        /// <summary>
        /// Same pattern as IsMicrophonePreselected, with LeftHandset as the target passed to
        /// callbacks.
        /// </summary>
        public bool IsLeftHandsetPreselected
        {
            get => _isLeftHandsetToggled;
            set
            {
                if (_isLeftHandsetToggled == value)
                {
                    return;
                }

                SetProperty(ref _isLeftHandsetToggled, value);

                _logService.Info($"Updating _isLeftHandsetToggled={_isLeftHandsetToggled}");

                if (value)
                {
                    _isMicrophoneToggled = false;
                    _isRightHandsetToggled = false;
                    _holdRingDown = false;
                    _transfer = false;
                    _conference = false;

                    RaisePropertyChanged(nameof(IsMicrophonePreselected));
                    RaisePropertyChanged(nameof(IsRightHandsetPreselected));
                    RaisePropertyChanged(nameof(HoldRingDown));
                    RaisePropertyChanged(nameof(Transfer));
                    RaisePropertyChanged(nameof(Conference));
                }

                RaisePreSelectionChanged(value ? AudioDeviceTarget.LeftHandset : AudioDeviceTarget.Unknown);
                EvaluatePreselectedDevice();
            }
        }

        /// <summary>
        /// Same pattern as IsMicrophonePreselected, with RightHandset as the target passed to
        /// callbacks.
        /// </summary>
        public bool IsRightHandsetPreselected
        {
            get => _isRightHandsetToggled;
            set
            {
                if (_isRightHandsetToggled == value)
                {
                    return;
                }

                SetProperty(ref _isRightHandsetToggled, value);

                _logService.Info($"Updating IsRightHandsetPreselected={_isRightHandsetToggled}");

                if (value)
                {
                    _isMicrophoneToggled = false;
                    _isLeftHandsetToggled = false;
                    _holdRingDown = false;
                    _transfer = false;
                    _conference = false;

                    RaisePropertyChanged(nameof(IsMicrophonePreselected));
                    RaisePropertyChanged(nameof(IsLeftHandsetPreselected));
                    RaisePropertyChanged(nameof(HoldRingDown));
                    RaisePropertyChanged(nameof(Transfer));
                    RaisePropertyChanged(nameof(Conference));
                }

                RaisePreSelectionChanged(value ? AudioDeviceTarget.RightHandset : AudioDeviceTarget.Unknown);
                EvaluatePreselectedDevice();
            }
        }

        /// <summary>
        /// The getter gives false when no profile is selected; the setter expects one. Turning it
        /// off merges the right handset's default-call flags into the left handset if usable, else
        /// into the microphone, using OR so no default is lost; example: Right is the hoot default
        /// and Left is usable, so Left becomes the hoot default. Buttons on the right handset are
        /// then reset. The refresh steps after that run on every set, even when the value is
        /// unchanged.
        /// </summary>
        public bool EnableExtraDevice
        {
            get => _audioProfileService.AudioProfileStore.SelectedAudioProfile?.ExtraDeviceEnabled ?? false;
            set
            {
                if (_audioProfileService.AudioProfileStore.SelectedAudioProfile.ExtraDeviceEnabled != value)
                {
                    _audioProfileService.AudioProfileStore.SelectedAudioProfile.ExtraDeviceEnabled = value;
                    // Only marks the profile dirty; unlike the selection setters, no AutoSave
                    // follows here.
                    _audioProfileService.AudioProfileStore.CheckIfDirty();
                }

                if (value == false)
                {
                    var audioItem = LeftHandset?.IsUsable == DeviceUsableMode.UsableNow
                        ? LeftHandset
                        : Microphone;

                    if (audioItem != null && RightHandset != null)
                    {
                        audioItem.IsShoutDownDefault = audioItem.IsShoutDownDefault || RightHandset.IsShoutDownDefault;
                        audioItem.IsRingDownDefault = audioItem.IsRingDownDefault || RightHandset.IsRingDownDefault;
                        audioItem.IsCloudDialToneDefault = audioItem.IsCloudDialToneDefault || RightHandset.IsCloudDialToneDefault;
                        audioItem.IsClickToCallDefault = audioItem.IsClickToCallDefault || RightHandset.IsClickToCallDefault;
                        audioItem.IsIntercomDefault = audioItem.IsIntercomDefault || RightHandset.IsIntercomDefault;
                        audioItem.IsTvAudioDefault = audioItem.IsTvAudioDefault || RightHandset.IsTvAudioDefault;
                        audioItem.IsHootDefault = audioItem.IsHootDefault || RightHandset.IsHootDefault;
                    }

                    ResetRhsSelectedDeviceToDefault();
                }

                _audioService.RefreshShoutdownPrimary();
                _audioService.RefreshDeviceLeft();
                _audioService.RefreshDeviceRight();
                RightHandset?.SetIsUsable();
                // All three selection lists are rebuilt because the right handset joins or leaves
                // them; a selection that pointed at it falls back to the first entry.
                RefreshNotificationAudioItem();
                RefreshIncomingCallAudioItem();
                RefreshIncomingHootAudioItem();
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Collects every button currently routed to the right handset. Shoutdown buttons are
        /// reconnected in one gateway call with their reference numbers and IncomingCallDevice;
        /// buttons of other call types are only reset. Every collected button is reset afterwards.
        /// </summary>
        private void ResetRhsSelectedDeviceToDefault()
        {
            List<IButtonDialPadItem> buttons = _buttonStore.Buttons
                .Where(x => x.AudioDeviceSelected == AudioDeviceAvailable.RightHandset)
                .ToList();

            // Grouping by call type sends all shoutdown buttons in one gateway call; groups of
            // other types take no action here.
            foreach (var group in buttons.GroupBy(x => x.CallType))
            {
                if (group.Key == CallType.Shoutdown)
                {
                    _gatewayService.ShoutdownConnect(group.Select(x => x.C9RefNum).ToArray(), false, IncomingCallDevice);
                }
            }

            buttons.ForEach(x => x.ResetAudioDeviceSelected());
        }

        /// <summary>
        /// Unlike the preselection setters there is no early return. Setting true clears the other
        /// five flags; if a device was preselected, PreSelectedDevice is recomputed (now Unknown,
        /// since all three preselection flags are false) and callbacks are told Unknown. Setting
        /// false has no further effect.
        /// </summary>
        public bool HoldRingDown
        {
            get => _holdRingDown;
            set
            {
                SetProperty(ref _holdRingDown, value);

                if (value)
                {
                    _isMicrophoneToggled = false;
                    _isLeftHandsetToggled = false;
                    _isRightHandsetToggled = false;
                    _transfer = false;
                    _conference = false;

                    RaisePropertyChanged(nameof(IsMicrophonePreselected));
                    RaisePropertyChanged(nameof(IsLeftHandsetPreselected));
                    RaisePropertyChanged(nameof(IsRightHandsetPreselected));
                    RaisePropertyChanged(nameof(Transfer));
                    RaisePropertyChanged(nameof(Conference));

                    if (PreSelectedDevice != AudioDeviceTarget.Unknown)
                    {
                        EvaluatePreselectedDevice();
                        RaisePreSelectionChanged(AudioDeviceTarget.Unknown);
                    }
                }
            }
        }

        /// <summary>
        /// Same exclusive pattern as HoldRingDown, clearing the other five flags when set to true.
        /// </summary>
        public bool Transfer
        {
            get => _transfer;
            set
            {
                SetProperty(ref _transfer, value);

                if (value)
                {
                    _isMicrophoneToggled = false;
                    _isLeftHandsetToggled = false;
                    _isRightHandsetToggled = false;
                    _holdRingDown = false;
                    _conference = false;

                    RaisePropertyChanged(nameof(IsMicrophonePreselected));
                    RaisePropertyChanged(nameof(IsLeftHandsetPreselected));
                    RaisePropertyChanged(nameof(IsRightHandsetPreselected));
                    RaisePropertyChanged(nameof(HoldRingDown));
                    RaisePropertyChanged(nameof(Conference));

                    if (PreSelectedDevice != AudioDeviceTarget.Unknown)
                    {
                        EvaluatePreselectedDevice();
                        RaisePreSelectionChanged(AudioDeviceTarget.Unknown);
                    }
                }
            }
        }

        /// <summary>
        /// Same exclusive pattern as HoldRingDown, clearing the other five flags when set to true.
        /// </summary>
        public bool Conference
        {
            get => _conference;
            set
            {
                SetProperty(ref _conference, value);

                if (value)
                {
                    _isMicrophoneToggled = false;
                    _isLeftHandsetToggled = false;
                    _isRightHandsetToggled = false;
                    _holdRingDown = false;
                    _transfer = false;

                    RaisePropertyChanged(nameof(IsMicrophonePreselected));
                    RaisePropertyChanged(nameof(IsLeftHandsetPreselected));
                    RaisePropertyChanged(nameof(IsRightHandsetPreselected));
                    RaisePropertyChanged(nameof(HoldRingDown));
                    RaisePropertyChanged(nameof(Transfer));

                    if (PreSelectedDevice != AudioDeviceTarget.Unknown)
                    {
                        EvaluatePreselectedDevice();
                        RaisePreSelectionChanged(AudioDeviceTarget.Unknown);
                    }
                }
            }
        }

        /// <summary>
        /// The getter masks the stored value with Microphone while TempDisableHandset is true. The
        /// setter informs CloudHub on every assignment, changed or not. Example: stored LeftHandset
        /// with TempDisableHandset true reads as Microphone, while CloudHub was last told
        /// LeftHandset.
        /// </summary>
        public AudioDeviceTarget PbxDefaultDevice
        {
            get => TempDisableHandset ? AudioDeviceTarget.Microphone : _pbxDefaultDevice;
            set
            {
                SetProperty(ref _pbxDefaultDevice, value);
                _cloudHubService.UpdateDefaultDevice(CallType.Pbx, value);
            }
        }

        /// <summary>
        /// Same masking and CloudHub update as PbxDefaultDevice, for the Shoutdown call type; the
        /// remaining default properties below follow it for their own call types.
        /// </summary>
        public AudioDeviceTarget ShoutDownDefaultDevice
        {
            get => TempDisableHandset ? AudioDeviceTarget.Microphone : _shoutDownDefaultDevice;
            set
            {
                SetProperty(ref _shoutDownDefaultDevice, value);
                _cloudHubService.UpdateDefaultDevice(CallType.Shoutdown, value);
            }
        }

        public AudioDeviceTarget RingDownDefaultDevice
        {
            get => TempDisableHandset ? AudioDeviceTarget.Microphone : _ringDownDefaultDevice;
            set
            {
                SetProperty(ref _ringDownDefaultDevice, value);
                _cloudHubService.UpdateDefaultDevice(CallType.RingDown, value);
            }
        }

        public AudioDeviceTarget IntercomDefaultDevice
        {
            get => TempDisableHandset ? AudioDeviceTarget.Microphone : _intercomDefaultDevice;
            set
            {
                SetProperty(ref _intercomDefaultDevice, value);
                _cloudHubService.UpdateDefaultDevice(CallType.Intercom, value);
            }
        }

        public AudioDeviceTarget HootDefaultDevice
        {
            get => TempDisableHandset ? AudioDeviceTarget.Microphone : _hootDefaultDevice;
            set
            {
                SetProperty(ref _hootDefaultDevice, value);
                _cloudHubService.UpdateDefaultDevice(CallType.Hoot, value);
            }
        }

        public AudioDeviceTarget CloudDialToneDefaultDevice
        {
            get => TempDisableHandset ? AudioDeviceTarget.Microphone : _cloudDialToneDefaultDevice;
            set
            {
                SetProperty(ref _cloudDialToneDefaultDevice, value);
                _cloudHubService.UpdateDefaultDevice(CallType.CloudDialTone, value);
            }
        }

        public AudioDeviceTarget TvAudioDefaultDevice
        {
            get => TempDisableHandset ? AudioDeviceTarget.Microphone : _tvAudioDefaultDevice;
            set
            {
                SetProperty(ref _tvAudioDefaultDevice, value);
                _cloudHubService.UpdateDefaultDevice(CallType.TvAudio, value);
            }
        }

        /// <summary>
        /// Plain field with no change notification; bindings follow SelectedNotificationDevice
        /// instead.
        /// </summary>
        public AudioDeviceTarget NotificationDevice
        {
            get => _notificationDevice;
            set => _notificationDevice = value;
        }

        public ObservableCollection<IAudioItem> NotificationDevices
        {
            get => _notificationDevices;
            set
            {
                SetProperty(ref _notificationDevices, value);
            }
        }

        public ObservableCollection<IAudioItem> IncomingCallDevices
        {
            get => _incomingCallDevices;
            set
            {
                SetProperty(ref _incomingCallDevices, value);
            }
        }

        /// <summary>
        /// Works like SelectedNotificationDevice but writes IncomingCallDevice to the profile and
        /// does not involve the sound player.
        /// </summary>
        public IAudioItem SelectedIncomingCallDevice
        {
            get => _selectedIncomingCallDevice;
            set
            {
                if (SetProperty(ref _selectedIncomingCallDevice, value) && value != null && value.DeviceDestination != IncomingCallDevice)
                {
                    IncomingCallDevice = value.DeviceDestination;
                    _audioProfileService.AudioProfileStore.SelectedAudioProfile.IncomingCallDevice = (int)IncomingCallDevice;
                    _audioProfileService.AudioProfileStore.CheckIfDirty();
                    _audioProfileService.AudioProfileStore.AutoSave();
                }
            }
        }

        public AudioDeviceTarget IncomingCallDevice
        {
            get => _incomingCallDevice;
            set => _incomingCallDevice = value;
        }
        
        /// <summary>
        /// The current item is stored as previous on every assignment, even when the value does not
        /// change. On a real change to a new destination it persists the target and, unless
        /// suppressed, pushes it to the gateway. If the gateway step refuses because a hoot is
        /// mid-call, ResetSelectedIncomingHootDevice sets the previous item back.
        /// </summary>
        public IAudioItem SelectedIncomingHootDevice
        {
            get => _selectedIncomingHootDevice;
            set
            {
                PreviousSelectedIncomingHootDevice = SelectedIncomingHootDevice;
                if (SetProperty(ref _selectedIncomingHootDevice, value) && value != null && value.DeviceDestination != IncomingHootDevice)
                {
                    IncomingHootDevice = value.DeviceDestination;
                    _audioProfileService.AudioProfileStore.SelectedAudioProfile.IncomingHootDevice = (int)IncomingHootDevice;
                    _audioProfileService.AudioProfileStore.CheckIfDirty();
                    _audioProfileService.AudioProfileStore.AutoSave();

                    if (!_shouldSuppressRefresh)
                    {
                        RefreshHootGatewayDevice();
                    }
                }
            }
        }

        /// <summary>
        /// True only during ResetSelectedIncomingHootDevice; it stops the setter and
        /// InitializeNotificationAndIncomingCallDevice from starting another gateway push while a
        /// rejected choice is reverted.
        /// </summary>
        private bool _shouldSuppressRefresh { get; set; }

        // Revert to last known good value
        private void ResetSelectedIncomingHootDevice()
        {
            // With the flag set for just this assignment, the revert stores the old destination in
            // the profile but does not send another device switch to the gateway.
            _shouldSuppressRefresh = true;
            SelectedIncomingHootDevice = PreviousSelectedIncomingHootDevice;
            _shouldSuppressRefresh = false;
        }

        private IAudioItem PreviousSelectedIncomingHootDevice { get; set; }

        /// <summary>
        /// A first call with no button store only resolves the store; the gateway work happens on
        /// later calls. The non-multicast hoot buttons are copied on the calling thread before
        /// queueing, and the queued work checks and reconnects that copy. There is no await inside,
        /// so the method returns once the work is queued.
        /// </summary>
        private async Task RefreshHootGatewayDevice()
        {
            if (_buttonStore == null)
            {
                _buttonStore = _containerProvider.Resolve<IButtonStore>();
            }
            else
            {
                var buttons = _buttonStore.Buttons.ToList().OfType<NonMultiCastHootViewModel>().ToList();

                _gatewayService.RunOnGatewayQueue(gateway =>
                {
                    // Check for mid call hoots, which would prevent us from being able to change it
                    if (buttons.Any(
                        b => !b.State.Equals(HootState.Active) && !b.State.Equals(HootState.Offline)))
                    {
                        _notificationService.Publish(
                            "Unable to change your selected incoming hoot device during an active" +
                            " call. Please try again later.",
                            NotificationLevel.Error, true);

                        ResetSelectedIncomingHootDevice();
                        return;
                    }

                    // Send device switch to gateway
                    foreach (var button in buttons)
                    {
                        // IncomingHootDevice is read when the queued work runs, not when it was
                        // queued.
                        _gatewayService.HootConnect(button.Button, false, IncomingHootDevice);
                    }
                });
            }
        }

        public AudioDeviceTarget IncomingHootDevice
        {
            get => _incomingHootDevice;
            set => _incomingHootDevice = value;
        }

        public bool AudioDeviceSettingsOpen { get; set; }

        /// <summary>
        /// Rebuilds the list and selects the item matching NotificationDevice, else the first
        /// (Microphone). Assigning through the setter means a fallback is persisted. Example:
        /// NotificationDevice was RightHandset and the extra device is turned off; the list is
        /// Microphone and LeftHandset, nothing matches, so Microphone is chosen and saved as
        /// RingerLogicalDevice. First cannot fail, since the list always has at least two entries.
        /// </summary>
        private void RefreshNotificationAudioItem()
        {
            NotificationDevices = new ObservableCollection<IAudioItem>(GetNotificationDevices());
            SelectedNotificationDevice = NotificationDevices.FirstOrDefault(d => d.DeviceDestination == NotificationDevice)
                                         ?? NotificationDevices.First();
        }

        /// <summary>
        /// Same rebuild and fallback as RefreshNotificationAudioItem, for IncomingCallDevice; a
        /// fallback is saved through the setter.
        /// </summary>
        private void RefreshIncomingCallAudioItem()
        {
            IncomingCallDevices = new ObservableCollection<IAudioItem>(GetNotificationDevices());
            SelectedIncomingCallDevice = IncomingCallDevices.FirstOrDefault(d => d.DeviceDestination == IncomingCallDevice)
                                         ?? IncomingCallDevices.First();
        }
        
        /// <summary>
        /// The new list is stored in IncomingCallDevices, the property the incoming-call selection
        /// uses; there is no separate hoot list property. A fallback goes through the hoot setter
        /// and may trigger a gateway push.
        /// </summary>
        private void RefreshIncomingHootAudioItem()
        {
            IncomingCallDevices = new ObservableCollection<IAudioItem>(GetNotificationDevices());
            SelectedIncomingHootDevice = IncomingCallDevices.FirstOrDefault(d => d.DeviceDestination == IncomingHootDevice)
                                         ?? IncomingCallDevices.First();
        }

        /// <summary>
        /// Lazy iterator: EnableExtraDevice is read each time it is enumerated. Microphone and
        /// LeftHandset are always yielded, even when null.
        /// </summary>
        private IEnumerable<IAudioItem> GetNotificationDevices()
        {
            yield return Microphone;
            yield return LeftHandset;

            if (EnableExtraDevice)
            {
                yield return RightHandset;
            }
        }

        /// <summary>
        /// Only the three logical devices map to an item; Unknown or any other value throws
        /// ArgumentOutOfRangeException, so callers filter Unknown first.
        /// </summary>
        private IAudioItem GetLogicalDevice(AudioDeviceTarget audioDeviceTarget)
        {
            switch (audioDeviceTarget)
            {
                case AudioDeviceTarget.Microphone:
                    return Microphone;
                case AudioDeviceTarget.LeftHandset:
                    return LeftHandset;
                case AudioDeviceTarget.RightHandset:
                    return RightHandset;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The throttled subscription is disposed before the subject, so the pipeline is torn down
        /// before its source.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _throttleDisable?.Dispose();
                _deviceChangedObservable?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reads the stored int for the call type from the selected profile, not from the
        /// default-device fields. TempDisableHandset forces Microphone. Otherwise the int is used
        /// if it is a defined AudioDeviceTarget value, else Microphone. A call type with no case
        /// keeps -1 and falls back to Microphone unless -1 is itself a defined member.
        /// </summary>
        public AudioDeviceTarget GetDefaultDevice(CallType callType)
        {
            int defaultType = -1;

            switch (callType)
            {
                case CallType.Shoutdown:
                    defaultType = _audioProfileService.AudioProfileStore.SelectedAudioProfile.DefaultShoutDownDevice;
                    break;
                case CallType.Hoot:
                    defaultType = _audioProfileService.AudioProfileStore.SelectedAudioProfile.DefaultHootDevice;
                    break;
                case CallType.RingDown:
                    defaultType = _audioProfileService.AudioProfileStore.SelectedAudioProfile.DefaultRingDownDevice;
                    break;
                case CallType.Intercom:
                    defaultType = _audioProfileService.AudioProfileStore.SelectedAudioProfile.DefaultIntercomDevice;
                    break;
                case CallType.Pbx:
                    defaultType = _audioProfileService.AudioProfileStore.SelectedAudioProfile.DefaultPbxDevice;
                    break;
                case CallType.CloudDialTone:
                    defaultType = _audioProfileService.AudioProfileStore.SelectedAudioProfile.DefaultCloudDialToneDevice;
                    break;
                case CallType.TvAudio:
                    defaultType = _audioProfileService.AudioProfileStore.SelectedAudioProfile.DefaultTvAudioDevice;
                    break;
            }

            if (TempDisableHandset)
            {
                return AudioDeviceTarget.Microphone;
            }

            return Enum.IsDefined(typeof(AudioDeviceTarget), defaultType)
                ? (AudioDeviceTarget)defaultType
                : AudioDeviceTarget.Microphone;
        }

        /// <summary>
        /// Only the call to GetInputAudioDevices runs inside the try; Select, OrderBy and Where are
        /// deferred and run when the caller enumerates the result. OrderBy on a bool puts
        /// non-default endpoints first and system-default entries last, keeping the original order
        /// within each group.
        /// </summary>
        public IEnumerable<WindowAudioDeviceAdapter> GetInputDevices()
        {
            try
            {
                var devices = _audioControl.GetInputAudioDevices().Select(x => new WindowAudioDeviceAdapter(x.Name, x.Guid, true))
                    .OrderBy(i => i.IsSystemDefault);
                return IncludeCloudHubDevices
                    ? devices
                    : devices.Where(i => !_c9DeviceManager.IsCloudHubAudioDeviceAdapter(i));
            }
            catch (Exception e)
            {
                _logService.Error(e, "When retrieving input device list");
                return Enumerable.Empty<WindowAudioDeviceAdapter>();
            }
        }

        /// <summary>
        /// Works like GetInputDevices, over the output endpoints.
        /// </summary>
        public IEnumerable<WindowAudioDeviceAdapter> GetOutputDevices()
        {
            try
            {
                var devices = _audioControl.GetOutputAudioDevices().Select(x => new WindowAudioDeviceAdapter(x.Name, x.Guid, true))
                    .OrderBy(i => i.IsSystemDefault);
                return IncludeCloudHubDevices
                    ? devices
                    : devices.Where(i => !_c9DeviceManager.IsCloudHubAudioDeviceAdapter(i));
            }
            catch (Exception e)
            {
                _logService.Error(e, "When retrieving out device list");
                return Enumerable.Empty<WindowAudioDeviceAdapter>();
            }
        }

        /// <summary>
        /// Hoot audio goes to the microphone only when it is usable now; otherwise Unknown is
        /// returned, with no fallback to a handset.
        /// </summary>
        public AudioDeviceTarget GetTargetDeviceForHoot() =>
            Microphone?.IsUsable == DeviceUsableMode.UsableNow
                ? AudioDeviceTarget.Microphone
                : AudioDeviceTarget.Unknown;

        /// <summary>
        /// Priority: a microphone preselection wins even when the microphone is not usable; a
        /// handset preselection counts only while that handset is usable; otherwise the profile
        /// default for the call type applies. Example: Left preselected but unplugged falls through
        /// to GetDefaultDevice(callType).
        /// </summary>
        public AudioDeviceTarget GetTargetDevice(CallType callType)
        {
            if (IsMicrophonePreselected)
                return AudioDeviceTarget.Microphone;

            if (IsLeftHandsetPreselected && LeftHandset?.IsUsable == DeviceUsableMode.UsableNow)
            {
                return AudioDeviceTarget.LeftHandset;
            }

            if (IsRightHandsetPreselected && RightHandset?.IsUsable == DeviceUsableMode.UsableNow)
            {
                return AudioDeviceTarget.RightHandset;
            }

            return GetDefaultDevice(callType);
        }

        public void OnPreselectedDeviceChanged(Action<AudioDeviceTarget> action)
        {
            _preselectedDeviceChangedActions.Add(action);
        }

        /// <summary>
        /// Any exception from a callback is swallowed, so one failing listener does not stop the
        /// rest or break the property setter that raised the change.
        /// </summary>
        private void RaisePreSelectionChanged(AudioDeviceTarget audioDeviceTarget)
        {
            foreach (Action<AudioDeviceTarget> action in _preselectedDeviceChangedActions)
                try
                {
                    action?.Invoke(audioDeviceTarget);
                }
                catch
                {
                    // ignored
                }
        }

        public event Action<ObservableCollection<IWindowAudioDeviceAdapter>, ObservableCollection<IWindowAudioDeviceAdapter>> OnAudioDevicesRefreshed;
        public event Action<AudioDeviceChangedInfo> OnDeviceChanged;
        public ICommand ResetC9DevicesCommand { get; }

        /// <summary>
        /// CloudHub endpoints take precedence: if at least one is present in the input or output
        /// list, the CloudHub setup is applied. Otherwise other C9 endpoints are tried through the
        /// profile service, and if none exist a persistent error is shown.
        /// </summary>
        private void OnSetC9Devices()
        {
            _logService.Kpi("Reset to C9 Devices used from Audio Device Settings");

            if (IsAnyC9AudioDevicesConnected(
                _c9DeviceManager.GetCloudHubAudioDevices(InputDevices),
                _c9DeviceManager.GetCloudHubAudioDevices(OutputDevices)))
            {
                SetCloudHubDevices();
            }
            else
            {
                // Try non cloudhub type c9devices
                var c9Input = _c9DeviceManager.GetC9InputAudioDevices(InputDevices, this);
                var c9Output = _c9DeviceManager.GetC9OutputAudioDevices(OutputDevices, this);

                if (IsAnyC9AudioDevicesConnected(c9Input, c9Output))
                {
                    _audioProfileService.SetC9Devices(this, c9Input, c9Output);
                }
                else
                {
                    _notificationService.Publish("No C9 devices were detected", NotificationLevel.Error, persist: true);
                }
            }
        }

        /// <summary>
        /// Reads the profile's stored PBX default directly, so TempDisableHandset does not affect
        /// the answer; an unrecognised value gives false.
        /// </summary>
        public bool IsPbxDefaultDeviceUsable()
        {
            switch (_audioProfileService.AudioProfileStore.SelectedAudioProfile.DefaultPbxDevice)
            {
                case (int)AudioDeviceTarget.Microphone:
                    return Microphone?.IsUsable == DeviceUsableMode.UsableNow;
                case (int)AudioDeviceTarget.LeftHandset:
                    return LeftHandset?.IsUsable == DeviceUsableMode.UsableNow;
                case (int)AudioDeviceTarget.RightHandset:
                    return RightHandset?.IsUsable == DeviceUsableMode.UsableNow;
            }

            return false;
        }

        /// <summary>
        /// Can only clear a preselection, never set one: the new value is the old one AND "usable
        /// now". Example: Left preselected and Left becomes unusable gives false, so the setter
        /// logs and tells callbacks Unknown. Unknown or any other destination throws.
        /// </summary>
        public void UpdatePreSelection(IAudioItem item)
        {
            switch (item.DeviceDestination)
            {
                case AudioDeviceTarget.Microphone:
                    IsMicrophonePreselected = (Microphone?.IsUsable == DeviceUsableMode.UsableNow) && IsMicrophonePreselected;
                    break;
                case AudioDeviceTarget.LeftHandset:
                    IsLeftHandsetPreselected = (LeftHandset?.IsUsable == DeviceUsableMode.UsableNow) && IsLeftHandsetPreselected;
                    break;
                case AudioDeviceTarget.RightHandset:
                    IsRightHandsetPreselected = (RightHandset?.IsUsable == DeviceUsableMode.UsableNow) && IsRightHandsetPreselected;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Each setter returns early when its flag is already false, so only the flag that was on
        /// logs and notifies callbacks.
        /// </summary>
        public void ReleaseDevicePreselect()
        {
            IsMicrophonePreselected = false;
            IsLeftHandsetPreselected = false;
            IsRightHandsetPreselected = false;
        }

        public void DeviceInUseChanged(string c9refOfNewConnection)
        {
            OnDeviceInUseChanged?.Invoke(c9refOfNewConnection);
        }

        /// <summary>
        /// Endpoints are refreshed first so the CloudHub check sees the current lists. If any
        /// CloudHub endpoint exists, the manager is marked as having detected the hub and the
        /// profile is reconciled; outside login the user is also offered a full switch. With none
        /// found, a persistent error is shown and setup stops.
        /// </summary>
        public void OnConnectCloudhub(bool onLogin)
        {
            RefreshAudioDevices();

            var cloudHubInputs = _c9DeviceManager.GetCloudHubAudioDevices(InputDevices);
            var cloudHubOutputs = _c9DeviceManager.GetCloudHubAudioDevices(OutputDevices);

            if (IsAnyC9AudioDevicesConnected(cloudHubInputs, cloudHubOutputs))
            {
                _c9DeviceManager.CloudHubDetected = true;

                _audioProfileService.HandleUsbEventChange(
                    _audioProfileService.AudioProfileStore.SelectedAudioProfile,
                    this, 
                    InputDevices, 
                    OutputDevices);

                if (!onLogin)
                {
                    CheckCloudHubSetup(InputDevices, OutputDevices);
                }
            }
            else
            {
                _notificationService.Publish("No CloudHub audio devices have been detected.", NotificationLevel.Error, persist: true);
                _logService.Info("Due to none of the cloudhub audio devices have has been detected, audio device setup aborted");
            }
        }

        /// <summary>
        /// Needs the microphone input on a C9 gooseneck (its output is not checked) and both
        /// left-handset endpoints on C9 handsets; the right handset is checked only when the extra
        /// device is enabled. The items themselves are read without null checks.
        /// </summary>
        public bool AllDevicesSetToC9()
        {
            if (Microphone.Input?.IsC9GooseNeck == true)
            {
                if (LeftHandset.Input?.IsC9Handset == true)
                {
                    if (LeftHandset.Output?.IsC9Handset == true)
                    {
                        if (EnableExtraDevice)
                        {
                            if (RightHandset.Input?.IsC9Handset == true)
                            {
                                return RightHandset.Output?.IsC9Handset == true;
                            }

                            return false;
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Stricter than AllDevicesSetToC9: both microphone endpoints must be the CloudHub mic as
        /// well as both handset endpoints, the right one only when the extra device is enabled.
        /// </summary>
        private bool AllDevicesSetToCloudHub()
        {
            if (Microphone.Input?.IsCloudHubMic == true)
            {
                if (Microphone.Output?.IsCloudHubMic == true)
                {
                    if (LeftHandset.Input?.IsCloudHubLhs == true)
                    {
                        if (LeftHandset.Output?.IsCloudHubLhs == true)
                        {
                            if (EnableExtraDevice)
                            {
                                if (RightHandset.Input?.IsCloudHubRhs == true)
                                {
                                    return RightHandset.Output?.IsCloudHubRhs == true;
                                }

                                return false;
                            }

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The endpoint lists are refreshed before the profile service reconciles, so it sees the
        /// hub's endpoints gone.
        /// </summary>
        public void OnDisconnectCloudhub()
        {
            RefreshAudioDevices();

            _c9DeviceManager.CloudHubDetected = false;

            _audioProfileService.HandleUsbEventChange(
                _audioProfileService.AudioProfileStore.SelectedAudioProfile, 
                this, 
                InputDevices, 
                OutputDevices);
        }

        /// <summary>
        /// True when at least one of the six slots (three targets, input or output) has a matching
        /// endpoint.
        /// </summary>
        private static bool IsAnyC9AudioDevicesConnected(
            IReadOnlyDictionary<AudioDeviceTarget, IWindowAudioDeviceAdapter> c9Inputs,
            IReadOnlyDictionary<AudioDeviceTarget, IWindowAudioDeviceAdapter> c9Outputs)
        {
            return c9Inputs.ContainsKey(AudioDeviceTarget.Microphone) ||
                   c9Inputs.ContainsKey(AudioDeviceTarget.LeftHandset) ||
                   c9Inputs.ContainsKey(AudioDeviceTarget.RightHandset) ||
                   c9Outputs.ContainsKey(AudioDeviceTarget.Microphone) ||
                   c9Outputs.ContainsKey(AudioDeviceTarget.LeftHandset) ||
                   c9Outputs.ContainsKey(AudioDeviceTarget.RightHandset);
        }

        /// <summary>
        /// True when any one of three pairs is present: input mic and input left, input right and
        /// output mic, or output left and output right. Example: inputs holding only mic and left,
        /// with no outputs, give true.
        /// </summary>
        private static bool IsAllCloudHubAudioDevicesConnected(
            IReadOnlyDictionary<AudioDeviceTarget, IWindowAudioDeviceAdapter> cloudHubInputs,
            IReadOnlyDictionary<AudioDeviceTarget, IWindowAudioDeviceAdapter> cloudHubOutputs)
        {
            return (cloudHubInputs.ContainsKey(AudioDeviceTarget.Microphone) &&
                    cloudHubInputs.ContainsKey(AudioDeviceTarget.LeftHandset)) ||
                   (cloudHubInputs.ContainsKey(AudioDeviceTarget.RightHandset) &&
                    cloudHubOutputs.ContainsKey(AudioDeviceTarget.Microphone)) ||
                   (cloudHubOutputs.ContainsKey(AudioDeviceTarget.LeftHandset) && 
                    cloudHubOutputs.ContainsKey(AudioDeviceTarget.RightHandset));
        }

        /// <summary>
        /// Prompts only when the hub's endpoints are present and the devices are not already fully
        /// on them. The prompt counts down from 10 and stays; "Yes" applies the CloudHub setup and
        /// "No" does nothing.
        /// </summary>
        public void CheckCloudHubSetup(IEnumerable<IWindowAudioDeviceAdapter> inputs,
                                       IEnumerable<IWindowAudioDeviceAdapter> outputs)
        {
            var cloudHubInputs = _c9DeviceManager.GetCloudHubAudioDevices(inputs);
            var cloudHubOutputs = _c9DeviceManager.GetCloudHubAudioDevices(outputs);

            if (IsAllCloudHubAudioDevicesConnected(cloudHubInputs, cloudHubOutputs)
                && !AllDevicesSetToCloudHub())
            {
                _notificationService.PublishMultiOptionClickableCountDownNotification(
                    title: "Would you like to set your Audio Devices to be the CloudHub default devices? ",
                    optionText: "Yes ",
                    optionCommand: () =>
                    {
                        _logService.Kpi("Set Audio Devices to Cloudhub default devices chosen.");
                        SetCloudHubDevices();
                    },
                    closeCommand: () => { },
                    notificationLevel: NotificationLevel.Warn,
                    closeText: "No ",
                    countDown: 10,
                    persist: true);
            }
        }
        
        /// <summary>
        /// A non-custom profile is passed to UpdateCustomProfile before any device changes. Each
        /// slot gets the first matching CloudHub endpoint, or null when none matches. The extra
        /// device is enabled on the profile directly, bypassing the EnableExtraDevice setter and
        /// its merge and refresh steps.
        /// </summary>
        private void SetCloudHubDevices()
        {
            var audioProfile = AudioProfileService.AudioProfileStore.SelectedAudioProfile;

            if (!audioProfile.IsCustom)
            {
                AudioProfileService.AudioProfileStore.UpdateCustomProfile(audioProfile);
            }

            Microphone.Input = InputDevices.FirstOrDefault(x => x.IsCloudHubMic);
            Microphone.Output = OutputDevices.FirstOrDefault(x => x.IsCloudHubMic);
            LeftHandset.Input = InputDevices.FirstOrDefault(x => x.IsCloudHubLhs);
            LeftHandset.Output = OutputDevices.FirstOrDefault(x => x.IsCloudHubLhs);

            audioProfile.ExtraDeviceEnabled = true;

            RightHandset.Input = InputDevices.FirstOrDefault(x => x.IsCloudHubRhs);
            RightHandset.Output = OutputDevices.FirstOrDefault(x => x.IsCloudHubRhs);
            // These fixed levels are applied on every switch and overwrite the previous levels.
            Microphone.MicLevel = 100;
            Microphone.BoostLevel = 9;
            LeftHandset.MicLevel = 75;
            RightHandset.MicLevel = 75;
            audioProfile.RingerLogicalDevice = 0;

            // The selections are rebuilt from the profile, where RingerLogicalDevice was just set
            // to 0 and the incoming targets keep their stored values.
            InitializeNotificationAndIncomingCallDevice(
                (AudioDeviceTarget)audioProfile.RingerLogicalDevice,
                (AudioDeviceTarget)audioProfile.IncomingCallDevice,
                (AudioDeviceTarget)audioProfile.IncomingHootDevice);

            AudioProfileService.AudioProfileStore.CheckIfDirty();
            AudioProfileService.AudioProfileStore.AutoSave();

            // The confirmation is shown only while the profile view is closed; it reports a full
            // switch only if every slot got a CloudHub endpoint.
            if (!AudioProfileService.IsViewOpen)
            {
                var message = AllDevicesSetToCloudHub()
                    ? "Your audio devices are set to the CloudHub devices. "
                    : "Your audio devices are partially set to the CloudHub devices.";

                _notificationService.Publish(
                    message,
                    "Manage Audio Devices",
                    ".",
                    () => _userInterfaceControlService.OpenSettings(),
                    NotificationLevel.Info,
                    true,
                    false,
                    TimeSpan.FromSeconds(6));
            }

            AudioProfileService.AudioProfileStore.LogAudioProfile(audioProfile, "Cloudhub device is set");
        }

        /// <summary>
        /// Names come from the profile's output device entries; Unknown or any other target gives
        /// an empty string.
        /// </summary>
        public string GetDeviceName(AudioDeviceTarget device)
        {
            switch (device)
            {
                case AudioDeviceTarget.Microphone:
                    return _audioProfileService.AudioProfileStore.SelectedAudioProfile.SpeakerOutputDevice;
                case AudioDeviceTarget.LeftHandset:
                    return _audioProfileService.AudioProfileStore.SelectedAudioProfile.HandsetOutputDevice;
                case AudioDeviceTarget.RightHandset:
                    return _audioProfileService.AudioProfileStore.SelectedAudioProfile.HandsetRightOutputDevice;
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks the flags in the order Microphone, LeftHandset, RightHandset; the setters keep at
        /// most one true, so the order only matters if that rule is broken.
        /// </summary>
        private void EvaluatePreselectedDevice()
        {
            if (IsMicrophonePreselected)
            {
                PreSelectedDevice = AudioDeviceTarget.Microphone;
            }
            else if (IsLeftHandsetPreselected)
            {
                PreSelectedDevice = AudioDeviceTarget.LeftHandset;
            }
            else if (IsRightHandsetPreselected)
            {
                PreSelectedDevice = AudioDeviceTarget.RightHandset;
            }
            else
            {
                PreSelectedDevice = AudioDeviceTarget.Unknown;
            }
        }

        public void InputRefresh()
        {
            InputDevices = new ObservableCollection<IWindowAudioDeviceAdapter>(GetInputDevices());
        }
        public void OutputRefresh()
        {
            OutputDevices = new ObservableCollection<IWindowAudioDeviceAdapter>(GetOutputDevices());

        }

        /// <summary>
        /// The endpoints are refreshed before the profile service initialises against them, and its
        /// sync result is stored but not displayed here. The guard attaches the save and gateway
        /// handlers only once per session, and setting _isLoggedIn also opens the filter on the
        /// throttled refresh path.
        /// </summary>
        public void OnLogin()
        {
            RefreshAudioDevices();
            MicrophoneSyncResult = _audioProfileService.Initialize(this, InputDevices, OutputDevices);
            AudioDeviceVolumeService.OnLogOn();
            NotifyDeviceChanged();

            if (!_isLoggedIn)
            {
                AudioProfileService.AudioProfileStore.OnAudioProfileSave += AudioProfileSaved;
                _gatewayService.DeviceStateChange += OnGatewayEventDeviceAvailabilityChange;
                _isLoggedIn = true;
            }
        }

        /// <summary>
        /// Copies each stored default from the saved profile into the matching property; each
        /// setter informs CloudHub. The preference update is started without waiting, so this
        /// handler returns before SaveAsync completes.
        /// </summary>
        private void AudioProfileSaved()
        {
            var profileType = _audioProfileService.AudioProfileStore.SelectedAudioProfile;
            PbxDefaultDevice = (AudioDeviceTarget)profileType.DefaultPbxDevice;
            ShoutDownDefaultDevice = (AudioDeviceTarget)profileType.DefaultShoutDownDevice;
            RingDownDefaultDevice = (AudioDeviceTarget)profileType.DefaultRingDownDevice;
            IntercomDefaultDevice = (AudioDeviceTarget)profileType.DefaultIntercomDevice;
            CloudDialToneDefaultDevice = (AudioDeviceTarget)profileType.DefaultCloudDialToneDevice;
            TvAudioDefaultDevice = (AudioDeviceTarget)profileType.DefaultTvAudioDevice;
            HootDefaultDevice = (AudioDeviceTarget)profileType.DefaultHootDevice;
            NotifyDeviceChanged();
            UpdateUserPreferenceWithSelectedProfile(profileType);
        }

        /// <summary>
        /// Copies the profile's device names and GUIDs into the cached preferences. With the
        /// SwitchUs dial-tone product, the PBX recording and playback names take the GUIDs of the
        /// click-to-call default device. Assignments run left, right, then microphone, so the last
        /// match wins. Example: Left and Microphone both click-to-call give the speaker GUIDs.
        /// </summary>
        private async Task UpdateUserPreferenceWithSelectedProfile(IAudioProfile profile)
        {
            _userPreferenceCacheService.General.DefaultShoutDownDevice = profile.DefaultShoutDownDevice;
            _userPreferenceCacheService.General.DefaultRingDownDevice = profile.DefaultRingDownDevice;
            _userPreferenceCacheService.General.DefaultPbxDevice = profile.DefaultPbxDevice;
            _userPreferenceCacheService.General.DefaultIntercomDevice = profile.DefaultIntercomDevice;
            _userPreferenceCacheService.General.DefaultCloudDialToneDevice = profile.DefaultCloudDialToneDevice;
            Audio audio = _userPreferenceCacheService.Audio;
            AudioSpkr audioSpkr = _userPreferenceCacheService.AudioSpkr;
            var pbx = _userPreferenceCacheService.Pbx;
            audio.HsInputDevice = profile.HandsetInputDevice;
            audio.HsInputDeviceGuid = profile.HandsetInputDeviceGuid;

            if (LeftHandset.IsClickToCallDefault &&
                _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.SwitchUs)
            {
                pbx.RecordingDeviceName = audio.HsInputDeviceGuid;
            }

            audio.HsOutputDevice = profile.HandsetOutputDevice;
            audio.HsOutputDeviceGuid = profile.HandsetOutputDeviceGuid;

            if (LeftHandset.IsClickToCallDefault &&
                _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.SwitchUs)
            {
                pbx.PlaybackDeviceName = audio.HsOutputDeviceGuid;
            }

            audio.HsInputDeviceR = profile.HandsetRightInputDevice;
            audio.HsInputDeviceGuidR = profile.HandsetRightInputDeviceGuid;

            if (RightHandset.IsClickToCallDefault &&
                _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.SwitchUs)
            {
                pbx.RecordingDeviceName = audio.HsInputDeviceGuidR;
            }

            audio.HsOutputDeviceR = profile.HandsetRightOutputDevice;
            audio.HsOutputDeviceGuidR = profile.HandsetRightOutputDeviceGuid;

            if (RightHandset.IsClickToCallDefault &&
                _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.SwitchUs)
            {
                pbx.PlaybackDeviceName = audio.HsOutputDeviceGuidR;
            }

            audioSpkr.InputDevice = profile.SpeakerInputDevice;
            audioSpkr.InputDeviceGuid = profile.SpeakerInputDeviceGuid;

            if (Microphone.IsClickToCallDefault &&
                _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.SwitchUs)
            {
                pbx.RecordingDeviceName = audioSpkr.InputDeviceGuid;
            }

            audioSpkr.OutputDevice = profile.SpeakerOutputDevice;
            audioSpkr.OutputDeviceGuid = profile.SpeakerOutputDeviceGuid;

            if (Microphone.IsClickToCallDefault &&
                _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.SwitchUs)
            {
                pbx.PlaybackDeviceName = audioSpkr.OutputDeviceGuid;
            }

            await _userPreferenceCacheService.SaveAsync();
        }

        /// <summary>
        /// Values come through the getters, so TempDisableHandset masking applies to the default
        /// targets sent.
        /// </summary>
        public void NotifyDeviceChanged()
        {
            OnDeviceChanged?.Invoke(new AudioDeviceChangedInfo
            {
                Microphone = Microphone,
                LeftHandset = LeftHandset,
                RightHandset = RightHandset,
                IntercomDefaultDevice = IntercomDefaultDevice,
                ShoutDownDefaultDevice = ShoutDownDefaultDevice,
                RingDownDefaultDevice = RingDownDefaultDevice,
                HootDefaultDevice = HootDefaultDevice,
                PbxDefaultDevice = PbxDefaultDevice,
                CloudDialToneDefaultDevice = CloudDialToneDefaultDevice
            });
        }

        public async Task OnAudioWizardClosed()
        {
            _audioProfileService.OnAudioWizardClosed(this);
        }

        /// <summary>
        /// Clearing _isLoggedIn closes the throttled refresh path. The three items are cleared on
        /// the dispatcher, so they are still set when this method returns. IncludeCloudHubDevices
        /// goes back to its default of true.
        /// </summary>
        public void OnLogOff()
        {
            AudioProfileService.AudioProfileStore.OnAudioProfileSave -= AudioProfileSaved;
            IncludeCloudHubDevices = true;
            _isLoggedIn = false;
            AudioDeviceVolumeService.OnLogoff();

            NotificationDevice = AudioDeviceTarget.Unknown;
            IncomingCallDevice = AudioDeviceTarget.Unknown;

            _dispatcherProvider.Dispatcher.BeginInvoke(() =>
            {
                RightHandset = null;
                LeftHandset = null;
                Microphone = null;
            });
            _gatewayService.DeviceStateChange -= OnGatewayEventDeviceAvailabilityChange;
        }

        public SyncResult MicrophoneSyncResult { get; set; }

        /// <summary>
        /// Any result other than None shows the banner. Mixed, Input and Output add an info
        /// notification that closes after six seconds; the three "not available" results add a
        /// persistent error. A value matching no case gets only the banner.
        /// </summary>
        public void DisplaySyncResultNotification(SyncResult result)
        {
            if (result != SyncResult.None)
            {
                _cloudHubService.ShowBanner("Audio devices changed. You can review your device setup in the Dalmemex app.", NotificationLevel.Warn, true);   //always take warn level. 

                var timeOut = TimeSpan.FromSeconds(6);
                switch (result)
                {
                    case SyncResult.Mixed:
                        _notificationService.Publish(NotificationMessage.Get(result),
                            "Manage Audio Devices",
                            ".",
                            () =>
                            {
                                _userInterfaceControlService.OpenSettings();
                                _logService.Info("SyncResult: User clicked manage audio settings via banner notification.");
                            },
                            NotificationLevel.Info,
                            true,
                            false,
                            timeOut);
                        _logService.Info($"SyncResult: Audio device's automatically set to system default.");
                        break;
                    case SyncResult.Input:
                        _notificationService.Publish(NotificationMessage.Get(result),
                            "Manage Audio Devices",
                            ".",
                            () =>
                            {
                                _userInterfaceControlService.OpenSettings();
                                _logService.Info("SyncResult: User clicked manage audio settings via banner notification.");
                            },
                            NotificationLevel.Info,
                            true,
                            false,
                            timeOut);
                        _logService.Info($"SyncResult: Mic input automatically set to system default.");
                        break;
                    case SyncResult.Output:
                        _notificationService.Publish(NotificationMessage.Get(result),
                            "Manage Audio Devices",
                            ".",
                            () =>
                            {
                                _userInterfaceControlService.OpenSettings();
                                _logService.Info("SyncResult: User clicked manage audio settings via banner notification.");
                            },
                            NotificationLevel.Info,
                            true,
                            false,
                            timeOut);
                        _logService.Info($"SyncResult: Mic output automatically set to system default.");
                        break;
                    case SyncResult.NotAvailable:
                        _notificationService.Publish(NotificationMessage.Get(result),
                            "Manage Audio Devices",
                            ".",
                            () =>
                            {
                                _userInterfaceControlService.OpenSettings();
                                _logService.Info("SyncResult: User clicked manage audio settings via banner notification.");
                            },
                            NotificationLevel.Error,
                            persist: true);
                        _logService.Info(
                            $"SyncResult: No Devices available.");
                        break;
                    case SyncResult.InputNotAvailable:
                        _notificationService.Publish(NotificationMessage.Get(result),
                            "Manage Audio Devices",
                            ".",
                            () =>
                            {
                                _userInterfaceControlService.OpenSettings();
                                _logService.Info("SyncResult: User clicked manage audio settings via banner notification.");
                            },
                            NotificationLevel.Error,
                            persist: true);
                        _logService.Info(
                            $"SyncResult: Mic input not available.");
                        break;
                    case SyncResult.OutputNotAvailable:
                        _notificationService.Publish(NotificationMessage.Get(result),
                            "Manage Audio Devices",
                            ".",
                            () =>
                            {
                                _userInterfaceControlService.OpenSettings();
                                _logService.Info("SyncResult: User clicked manage audio settings via banner notification.");
                            },
                            NotificationLevel.Error,
                            persist: true);
                        _logService.Info(
                            $"SyncResult: Mic output not available.");
                        break;
                }
            }
        }

        /// <summary>
        /// Clears the flag's bits only when all of them are set in result. Example: result 0b0110
        /// and flag 0b0010 give 0b0100; flag 0b1010 leaves 0b0110 unchanged. A zero flag always
        /// passes HasFlag and leaves result as it is.
        /// </summary>
        public SyncResult ClearFlag(SyncResult flag, SyncResult result)
        {
            if (result.HasFlag(flag))
            {
                var consumed = (int)result & ~(int)flag;
                result = (SyncResult)consumed;
                return (SyncResult)consumed;
            }

            return result;
        }

        /// <summary>
        /// Sets the backing fields directly rather than through the selection setters, so the
        /// profile is not rewritten or auto-saved; PropertyChanged is raised by hand. The same list
        /// instance backs all three selections. The hoot selection still starts a gateway push
        /// unless suppressed.
        /// </summary>
        public void InitializeNotificationAndIncomingCallDevice(AudioDeviceTarget notificationDevice,
                                                                AudioDeviceTarget incomingShoutDevice,
                                                                AudioDeviceTarget incomingHootDevice)
        {
            RaisePropertyChanged(nameof(EnableExtraDevice));

            // The right handset's usability is re-evaluated first so it is up to date in the lists
            // built below.
            if (EnableExtraDevice)
            {
                RightHandset.SetIsUsable();
            }

            var devices = GetNotificationDevices().ToList();
            NotificationDevices = new ObservableCollection<IAudioItem>(devices);
            NotificationDevice = notificationDevice;
            IncomingCallDevice = incomingShoutDevice;
            IncomingHootDevice = incomingHootDevice;

            _selectedNotificationDevice = NotificationDevices.FirstOrDefault(d => d.DeviceDestination == NotificationDevice) ?? NotificationDevices.First();

            // The first argument is the requested target. If it fell back (for example
            // RightHandset while the extra device is off), the sound player gets RightHandset as
            // old and Microphone as new, while NotificationDevice keeps RightHandset.
            _soundPlayer.SetNotificationDevice(NotificationDevice, _selectedNotificationDevice.DeviceDestination);
            RaisePropertyChanged(nameof(SelectedNotificationDevice));

            IncomingCallDevices = new ObservableCollection<IAudioItem>(devices);
            _selectedIncomingCallDevice = IncomingCallDevices.FirstOrDefault(d => d.DeviceDestination == IncomingCallDevice)
                                          ?? IncomingCallDevices.First();
            RaisePropertyChanged(nameof(SelectedIncomingCallDevice));
            
            IncomingCallDevices = new ObservableCollection<IAudioItem>(devices);
            PreviousSelectedIncomingHootDevice = SelectedIncomingHootDevice;   //always set PreviousSelectedIncomingHootDevice before set SelectedIncomingHootDevice
            _selectedIncomingHootDevice = IncomingCallDevices.FirstOrDefault(d => d.DeviceDestination == IncomingHootDevice)
                                          ?? IncomingCallDevices.First();

            if (!_shouldSuppressRefresh)
            {
                RefreshHootGatewayDevice();
            }

            RaisePropertyChanged(nameof(SelectedIncomingHootDevice));
        }

        public bool ActiveHootConnection
        {
            get => _activeHootConnection;
            set => SetProperty(ref _activeHootConnection, value);
        }
    }
}
