/*
 * Builds and wires up the trader's button pad once a login completes. The constructor stores the
 * injected services and builds two commands. It also subscribes to the login-completed event on a
 * background thread. The handler switches to the UI dispatcher and runs Initialize. Initialize
 * creates the buttons, starts pagination, and then brings each button type onto the gateway.
 * Ring-downs, shout-downs and intercoms are subscribed either one by one or in grouped batches,
 * depending on user preference flags. The view model is marked selected at the end.
 */
using C9CallTypes.Intercom;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9ButtonBoard.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using QuabeVia.Components.ExtensionAppearances;
using NLog;
using C9CallTypes.AudioBroadcast.Contracts;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Hoot;
using C9CallTypes.RingDown;
using C9CallTypes.ShoutDown;
using C9CallTypes.TvAudio;
using DrameNix.Common;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.RemoteControl;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.ProductType;
using DrameNix.Common.RemoteControl;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.DialBoard.Button;
using C9CallTypes.Intercom.Contracts.Services;
using QuabeVia.Components.Transcription;
using QuabeVia.Events;
using Prism.Events;
using Prism.Regions;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.VoiceRecording;

namespace QuabeVia.Components.DialBoard
{
    public class ButtonPadViewModel : SelectableViewModelBase, IButtonPadViewModel
    {
        #region Serviced Dependencies

        public IBroadcastService BroadcastService { get; }
        public IButtonStore ButtonStore { get; }
        public ITranscriptionService TranscriptionService { get; }
        public IDeviceExclusivityService DeviceExclusivityService { get; }
        public IDynamicIntercomUserService DynamicIntercomUserService { get; }
        public ISoftLoginService SoftLoginService { get; }
        public IButtonDisplayService ButtonDisplayService { get; }
        public IPaginationService PaginationService { get; }
        /// <summary>
        /// Exposed under the name DialpadService, while the constructor parameter is
        /// dialpadService.
        /// </summary>
        public ITraderDialPadService DialpadService { get; }
        public ICallStore CallStore { get; }
        public IApplicationSizeService ApplicationSizeService { get; }
        public IPaginationLayoutEditService PaginationLayoutEditService { get; }
        public INotificationService NotificationService { get; }
        public IUserPreferenceCacheService UserPreferenceCacheService { get; }
        public ICdtManager CdtManager { get; }
        
        public ICommand RefreshDefaultDeviceCommand { get; }
        public IRecordingStatusService RecordingStatusService { get; }
        public ILoginDataManager LoginDataManager { get; }
        public IAudioDeviceManager AudioDeviceManager { get; }

        private readonly IGatewayService _gatewayService;
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private readonly IButtonFactory _buttonFactory;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IPrivacyService _privacyService;
        private readonly IRegionManager _regionManager;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly ITraderProductTypeService _productTypeService;
        private readonly ITaskFactory _taskFactory;
        /// <summary>
        /// Backing field for IsDialToneEnabled, written only in Initialize.
        /// </summary>
        private bool _isDialToneEnabled;
        private readonly IRemoteControllerManager _remoteControllerManager;
        private ILogService _logService;

        public bool IsDialToneEnabled
        {
            get => _isDialToneEnabled;
            private set => SetProperty(ref _isDialToneEnabled, value);
        }

        /// <summary>
        /// Returns an empty string when there is no preference cache or no auto-connect reference
        /// is set. Otherwise it returns the label of the first button whose C9RefNum matches that
        /// reference exactly. It yields null when no button matches or ButtonStore.Buttons is null.
        /// </summary>
        public string AutoConnectButtonLabel
        {
            get
            {
                var userPref = UserPreferenceCacheService;
                if (userPref == null)
                    return string.Empty;

                return (string.IsNullOrEmpty(userPref.General.SpkrAutoConnectVc)
                    ? string.Empty
                    : ButtonStore.Buttons
                        ?.FirstOrDefault(x => string.Equals(x.C9RefNum, userPref.General.SpkrAutoConnectVc))
                        ?.ButtonLabel);
            }
        }

        /// <summary>
        /// True only when the cache exists and an auto-connect reference is set; a null cache gives
        /// false through the null-conditional.
        /// </summary>
        public bool AutoConnectTest()
        {
            return !string.IsNullOrEmpty(UserPreferenceCacheService?.General.SpkrAutoConnectVc);
        }

        #endregion

        #region Commands

        public ICommand TurnOnOffBroadcastVolumeCommand { get; }

        #endregion

        #region Constructor

        public ButtonPadViewModel(
            IGatewayService gatewayService,
            IEventAggregator eventAggregator,
            IButtonFactory buttonFactory,
            IUserPreferenceCacheService userPreferenceCacheService,
            IUserInfoCacheService userInfoCacheService,
            IBroadcastService broadcastService,
            IDispatcherProvider dispatcherProvider,
            IButtonStore buttonStore,
            ITranscriptionService transcriptionService,
            IDeviceExclusivityService deviceExclusivityService,
            IPrivacyService privacyService,
            IDynamicIntercomUserService dynamicIntercomUserService,
            ISoftLoginService softLoginService,
            IRegionManager regionManager,
            IAudioDeviceManager audioDeviceManager,
            IButtonDisplayService buttonDisplayService,
            IPaginationService paginationService,
            ITraderDialPadService dialpadService,
            ICallStore callStore,
            IApplicationSizeService applicationSizeService,
            IPaginationLayoutEditService paginationLayoutEditService,
            INotificationService notificationService,
            ICdtManager cdtManager,
            IRecordingStatusService recordingStatusService,
            ILoginDataManager loginDataManager,
            IDynamicIntercomService dynamicIntercomService,
            IRemoteControllerManager remoteControllerManager,
            IButtonBoardService buttonBoardService,
            ITraderProductTypeService productTypeService,
            ILogService logService,
            ITaskFactory taskFactory)
        {
            _gatewayService = gatewayService;
            _buttonFactory = buttonFactory;
            _userInfoCacheService = userInfoCacheService;
            UserPreferenceCacheService = userPreferenceCacheService;
            _dispatcherProvider = dispatcherProvider;
            _privacyService = privacyService;
            _regionManager = regionManager;
            CdtManager = cdtManager;
            RecordingStatusService = recordingStatusService;
            ButtonDisplayService = buttonDisplayService;
            PaginationService = paginationService;
            DialpadService = dialpadService;
            CallStore = callStore;
            ApplicationSizeService = applicationSizeService;
            BroadcastService = broadcastService;
            ButtonStore = buttonStore;
            TranscriptionService = transcriptionService;
            DeviceExclusivityService = deviceExclusivityService;
            DynamicIntercomUserService = dynamicIntercomUserService;
            SoftLoginService = softLoginService;
            AudioDeviceManager = audioDeviceManager;
            NotificationService = notificationService;
            PaginationLayoutEditService = paginationLayoutEditService;
            LoginDataManager = loginDataManager;
            _dynamicIntercomService = dynamicIntercomService;
            _remoteControllerManager = remoteControllerManager;
            _buttonBoardService = buttonBoardService;
            _productTypeService = productTypeService;
            _logService = logService;
            _taskFactory = taskFactory;

            // Both device lists are refreshed before any SyncAudioItem call, so each sync receives
            // the current input and output lists. The right handset is synced only when
            // EnableExtraDevice is set.
            RefreshDefaultDeviceCommand = new DelegateCommand(() =>
            {
                AudioDeviceManager.InputRefresh();
                AudioDeviceManager.OutputRefresh();
                AudioDeviceManager.AudioProfileService.SyncAudioItem(
                    AudioDeviceManager.Microphone,
                    AudioDeviceManager.InputDevices,
                    AudioDeviceManager.OutputDevices);
                AudioDeviceManager.AudioProfileService.SyncAudioItem(
                    AudioDeviceManager.LeftHandset,
                    AudioDeviceManager.InputDevices,
                    AudioDeviceManager.OutputDevices);

                if (AudioDeviceManager.EnableExtraDevice)
                {
                    AudioDeviceManager.AudioProfileService.SyncAudioItem(
                        AudioDeviceManager.RightHandset,
                        AudioDeviceManager.InputDevices,
                        AudioDeviceManager.OutputDevices);
                }
            });

            // The login event is delivered on a background thread, so OnLoginCompleted itself must
            // marshal UI work to the dispatcher.
            eventAggregator.GetEvent<LoginCompleted>()
                .Subscribe(OnLoginCompleted, ThreadOption.BackgroundThread);

            // The task returned by TurnOnOffVolumeAsync is not awaited by the command.
            TurnOnOffBroadcastVolumeCommand = new DelegateCommand(() => BroadcastService.TurnOnOffVolumeAsync());
        }

        #endregion

        #region Event Handlers

        private void OnLoginCompleted(UserInfo a)
        {
            // BeginInvoke queues the async lambda on the UI dispatcher and returns at once. The
            // steps inside still run in order: Initialize completes, a one-second delay passes,
            // then recording status and the sync and profile notifications run, and the KPI line
            // is logged last.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(async () =>
            {
                await Initialize();
                await _taskFactory.Delay(TimeSpan.FromSeconds(1));

                RecordingStatusService.OnLogin();

                AudioDeviceManager.DisplaySyncResultNotification(AudioDeviceManager.MicrophoneSyncResult);
                AudioDeviceManager.AudioProfileService.AudioProfileStore.DisplaySelectedProfileNotification();

                _logService.Kpi($"Exact Audio Device Profile match detected at login.");
            }));
        }

        /// <summary>
        /// Navigates the working region to the "ButtonPad" view before the base class handles the
        /// load.
        /// </summary>
        public override void OnLoaded()
        {
            _regionManager.RequestNavigate(RegionName.WorkingRegion, new Uri("ButtonPad", UriKind.Relative));
            base.OnLoaded();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The steps run in a fixed order. First the dial-tone flag is set, then the buttons are
        /// created and pagination is initialised. The product-type sanity check runs only after
        /// pagination has finished. Gateway setup runs last, and Selected is set to true at the
        /// very end.
        /// </summary>
        private async Task Initialize()
        {
            // Dial tone counts as enabled for any product except FeatureDisabled.
            IsDialToneEnabled = UserPreferenceCacheService.General.DialToneProduct != DialPlanProduct.FeatureDisabled;

            _buttonFactory.CreateAndSetupButtons();
            await PaginationService.InitialiseAsync();
            _productTypeService.CurrentProductType.SanityCheck(ButtonStore, PaginationService, _userInfoCacheService, _logService);

            // Drops every button that implements IIntercomViewModelBase with type Multi or
            // MultiPort. All the per-type loops below work on this filtered list.
            var buttons = ButtonStore.Buttons
                .Where(b => !(b is IIntercomViewModelBase iv &&
                              (iv.IntercomType == IntercomType.Multi ||
                               iv.IntercomType == IntercomType.MultiPort)))
                .ToList();

            // --- RingDowns ---
            var ringDowns = buttons.OfType<RingDownViewModel>().ToList();
            // Every ring-down is initialised with the global mute preference and the privacy
            // default, with no cap on how many.
            foreach (var ring in ringDowns)
            {
                ring.InitializeGateway(
                    UserPreferenceCacheService.General.GlobalMute,
                    _privacyService.IsPrivacyDefaultOn, false, false);
            }

            var settings = UserPreferenceCacheService.General;
            // Only the first 600 ring-downs go into the batch subscription below. For example,
            // with 650 ring-downs all 650 are initialised but only 600 are batch-subscribed.
            const int maxRings = 600;

            var limitedRingDowns = ringDowns.Count > maxRings
                ? ringDowns.Take(maxRings).ToList()
                : ringDowns;

            if (limitedRingDowns.Count > 0)
            {
                // One gateway call is made per InitiallyRecorded value, and that value is passed
                // as the key. For example, 5 recorded and 3 unrecorded ring-downs give two calls,
                // holding 5 and 3 items.
                var groups = limitedRingDowns.GroupBy(r => r.InitiallyRecorded);

                foreach (var group in groups)
                {
                    var items = group
                        .Select(r => r.ToBatchSubscribeItem(false))
                        .ToList();

                    _gatewayService.SubscribeMultipleRingdowns(items, group.Key);
                }
            }

            if (settings.EnableFirmLine)
                _gatewayService.SetFirmLineDefaultAudioDevice((int)AudioDeviceManager.IncomingCallDevice);

            // --- ShoutDowns ---
            var subscribeAfterGateway = settings.EnableSubscribeOpt;

            // In throttle mode, shout-downs are initialised on a separate task that is not
            // awaited, with a 1.5 second pause after each one. Ten shout-downs take about 15
            // seconds, so Initialize continues and may set Selected before they finish. This path
            // never does the batch subscription.
            if (settings.EnableButtonThrottle)
            {
                _ = System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    foreach (var shout in buttons.OfType<ShoutDownViewModel>())
                    {
                        // A button is muted only when global mute is on and the button is not
                        // excluded from it. With GlobalMute true and GlobalMuteExcluded true, the
                        // mute argument is false.
                        shout.InitializeGateway(
                            settings.GlobalMute && !shout.Button.GlobalMuteExcluded,
                            _privacyService.IsPrivacyDefaultOn,
                            settings.AudioHistoryEnableShoutdowns,
                            true);

                        Thread.Sleep(1500);
                    }
                });
            }
            else
            {
                var shoutDowns = buttons.OfType<ShoutDownViewModel>().ToList();

                foreach (var shout in shoutDowns)
                {
                    // The fourth argument is true exactly when the batch subscription below will
                    // not run.
                    shout.InitializeGateway(
                        settings.GlobalMute && !shout.Button.GlobalMuteExcluded,
                        _privacyService.IsPrivacyDefaultOn,
                        settings.AudioHistoryEnableShoutdowns,
                        subscribeAfterGateway==false);
                }

                // optional batch subscription path – mirrors the others
                if (subscribeAfterGateway)
                {
                    // Shout-downs that share the same mute state, recorded flag and resolved audio
                    // target go into one batch call. For example, two muted, unrecorded buttons on
                    // the same device share a call, and a third on another device gets its own.
                    // The button's selected device is resolved against the incoming-call device.
                    var groups = shoutDowns
                        .GroupBy(x =>
                        (
                            mute: settings.GlobalMute && !x.Button.GlobalMuteExcluded,
                            recorded: x.InitiallyRecorded,
                            audioTarget: x.AudioDeviceSelected.ToAudioDeviceTarget(
                                AudioDeviceManager.IncomingCallDevice)
                        ));

                    foreach (var group in groups)
                    {
                        var mute = group.Key.mute;
                        var recorded = group.Key.recorded;
                        var audioTarget = group.Key.audioTarget;

                        var items = group
                            .Select(r => r.ToBatchSubscribeItem(
                                settings.AudioHistoryEnableShoutdowns))
                            .ToList();

                        // The audio target enum is passed to the gateway as its integer value.
                        _gatewayService.SubscribeMultipleShoutdowns(
                            items,
                            mute,
                            (int)audioTarget,
                            recorded
                        );
                    }
                }
            }

            // --- Intercoms (multi) ---
            var intercoms = buttons.OfType<IntercomViewModel>().ToList();
            // Intercoms use their own mute preference, not the global mute or the per-button
            // exclusion.
            var intercomMute = settings.IntercomMute;

            foreach (var ic in intercoms)
            {
                // As with shout-downs, the last argument is true only when the grouped batch
                // subscription below is skipped.
                ic.InitializeGateway(
                    intercomMute,
                    _privacyService.IsPrivacyDefaultOn,
                    settings.AudioHistoryEnableIntercoms,
                    subscribeAfterGateway==false);
            }

            if (subscribeAfterGateway)
            {
                // Batches intercoms by InitiallyRecorded alone, because mute is the same for all
                // of them.
                var groups = intercoms.GroupBy(x => x.InitiallyRecorded);

                foreach (var group in groups)
                {
                    var recorded = group.Key;
                    var items = group
                        .Select(r => r.ToBatchSubscribeItem(
                            settings.AudioHistoryEnableIntercoms))
                        .ToList();

                    _gatewayService.SubscribeMultipleIntercoms(items, intercomMute, recorded);
                }
            }

            // --- Hoot / TV ---
            foreach (var hoot in buttons.OfType<NonMultiCastHootViewModel>())
            {
                // Hoots follow the same mute rule as shout-downs, with the last two arguments
                // fixed to false and true.
                hoot.InitializeGateway(
                    settings.GlobalMute && !hoot.Button.GlobalMuteExcluded,
                    _privacyService.IsPrivacyDefaultOn,
                    false,
                    true);
            }

            foreach (var tvAudio in buttons.OfType<TvAudioViewModel>())
            {
                tvAudio.Initialize();
            }

            // --- Dynamic intercom / CDT ---
            if (DynamicIntercomUserService.DynamicIntercomEnabled)
            {
                _dynamicIntercomService.SetupRejoin();
            }

            // Under cloud dial tone, extensions are batch-subscribed when EnableSubscribeOpt is on
            // and subscribed individually otherwise. The CDT display is refreshed after either
            // path.
            if (UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CloudDialTone)
            {
                if (subscribeAfterGateway)
                {
                    CdtManager.SubscribeToExtensionsBatch(CdtManager.Extensions);
                }
                else
                {
                    CdtManager.SubscribeToExtensions();
                }

                _buttonBoardService.RefreshCdt();
            }

            // Set last, so selection follows the rest of the initialisation, apart from the
            // throttled shout-down loop, which may still be running.
            Selected = true;
        }

        #endregion
    }
}
