/*
 * Tracks how many recordings are waiting to upload and takes the user offline when that number
 * passes the configured maximum. OnLogin resets the state and, only when voice recording is
 * enabled and the firm's recording-failure-disable flag is set, starts a background loop. That
 * loop recomputes the count every 60 seconds and writes it to PendingRecordingsCount. The count
 * setter applies hysteresis and flips HasPendingRecordings. Each change of that flag either
 * disables the buttons, the dial-tone product and the cloud hub and shows a dialog, or re-enables
 * everything and resubscribes the button view models. The UI work is queued on the dispatcher
 * because the count is set from the polling task. OnLogOff clears the flag and cancels the loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.ActivityRecord;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Group.Contracts;
using C9CallTypes.Hoot;
using C9CallTypes.Intercom;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.RingDown;
using C9CallTypes.ShoutDown;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.DialBoard.Button;
using IDynamicIntercomService = C9CallTypes.Intercom.Contracts.Services.IDynamicIntercomService;
using QuabeVia.Components.ExtensionAppearances;
using C9ButtonBoard.Contracts.Services;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;

namespace QuabeVia.Components.VoiceRecording
{
    public class RecordingStatusService : BindableBase, IRecordingStatusService
    {
        private readonly ILogService _logService;
        private readonly ITaskFactory _taskFactory;
        private readonly IButtonStore _buttonStore;
        private readonly IGroupStore _groupStore;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IBlockingFileCollection _blockingFileCollection;
        private readonly ICallRecordUploadRetryService _callRecordUploadRetryService;
        
        private readonly IDialogService _dialogService;
        private readonly ICdtManager _cdtManager;
        private readonly IPbxStartManager _pbxStartManager;
        private readonly IContainerProvider _container;
        private readonly ICloudDialToneActivityRecordService _cloudDialToneActivityRecordService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IPaginationFloatManager _paginationFloatManager;
        private readonly IPrivacyService _privacyService;
        private readonly IGatewayService _gatewayService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private CancellationTokenSource _cancellationTokenSource;
        private ICallManager _callManager;
        private readonly IAudioDeviceManager _audioDeviceManager;

        private bool _hasPendingRecordings;
        private RecordingStorage _recordingStorage;
        private bool _notifyPendingRecordings;
        /// <summary>
        /// Title and text of the dialog shown each time the pending flag turns on.
        /// </summary>
        public const string RecordingPendingErrorTitle = "Dalmemex cannot upload recordings";

        public const string RecordingPendingErrorMessage =
            "Your access has been temporarily suspended. Please contact your IT Support to resolve this issue.";
        /// <summary>
        /// Seconds the polling loop sleeps between count checks.
        /// </summary>
        private const int WaitTimeInSecs = 60;
        /// <summary>
        /// Latched when the count first exceeds the maximum. It stays set until the count falls to
        /// 80% of the maximum, or until OnLogin clears it; this is what makes the re-enable
        /// threshold lower than the disable threshold.
        /// </summary>
        private bool _maxCountReached;
        private int _pendingRecordingsCount;

        public RecordingStatusService(
            ILogService logService,
            ITaskFactory taskFactory,
            IButtonStore buttonStore,
            IGroupStore groupStore,
            IUserPreferenceCacheService userPreferenceCacheService,
            IBlockingFileCollection blockingFileCollection,
            ICallRecordUploadRetryService callRecordUploadRetryService,
            IDialogService dialogService,
            ICdtManager cdtManager,
            IPbxStartManager pbxStartManager,
            IContainerProvider container,
            ICloudDialToneActivityRecordService cloudDialToneActivityRecordService,
            ICloudHubService cloudHubService,
            IButtonBoardService buttonBoardService,
            IDispatcherProvider dispatcherProvider,
            IPaginationFloatManager paginationFloatManager,
            IPrivacyService privacyService,
            IGatewayService gatewayService,
            IUserInfoCacheService userInfoCacheService,
            IEventAggregator eventAggregator,
            IDynamicIntercomService dynamicIntercomService,
            IAudioDeviceManager audioDeviceManager)
        {
            _logService = logService;
            _pbxStartManager = pbxStartManager;
            _container = container;
            _cloudDialToneActivityRecordService = cloudDialToneActivityRecordService;
            _cloudHubService = cloudHubService;
            _buttonBoardService = buttonBoardService;
            _dispatcherProvider = dispatcherProvider;
            _paginationFloatManager = paginationFloatManager;
            _taskFactory = taskFactory;
            _buttonStore = buttonStore;
            _groupStore = groupStore;
            _userPreferenceCacheService = userPreferenceCacheService;
            _blockingFileCollection = blockingFileCollection;
            _callRecordUploadRetryService = callRecordUploadRetryService;
            _dialogService = dialogService;
            _cdtManager = cdtManager;
            _privacyService = privacyService;
            _gatewayService = gatewayService;
            _userInfoCacheService = userInfoCacheService;
            _eventAggregator = eventAggregator;
            _dynamicIntercomService = dynamicIntercomService;
            _audioDeviceManager = audioDeviceManager;
        }

        public bool NotifyPendingRecordings
        {
            get => _notifyPendingRecordings;
            set => SetProperty(ref _notifyPendingRecordings, value);
        }

        public bool HasPendingRecordings
        {
            get => _hasPendingRecordings;
            set
            {
                // SetProperty returns false when the value is unchanged, so the disable or enable
                // path runs only on a real transition. Repeating the same value does not show the
                // dialog again.
                if (SetProperty(ref _hasPendingRecordings, value))
                {
                    // The cloud hub is told about every transition, in both directions, before the
                    // buttons are changed.
                    _cloudHubService.SetRecordingStatus(value);
                    if (value)
                    {
                        DisableButtons();
                        // NotifyPendingRecordings turns on only if the dialog returns true. A null
                        // result counts as false through GetValueOrDefault.
                        if (_dialogService.ShowDialog(RecordingPendingErrorTitle, RecordingPendingErrorMessage, DialogType.Ok)
                            .GetValueOrDefault())
                        {
                            NotifyPendingRecordings = true;
                        }
                    }
                        
                    else
                    {
                        NotifyPendingRecordings = false;
                        EnableButtons();
                    }
                }
            }
        }

        public int PendingRecordingsCount
        {
            get => _pendingRecordingsCount;
            set
            {
                // An unchanged count does nothing, so a stable count neither re-logs nor
                // re-evaluates the thresholds.
                if(_pendingRecordingsCount == value)
                    return;
                _pendingRecordingsCount = value;
                // Exceeding means strictly greater than the maximum. A count equal to the maximum
                // is not over it.
                var exceeded = _pendingRecordingsCount > _userPreferenceCacheService.General.MaxPendingRecordingCount;
                    if (exceeded)
                        _maxCountReached = true;

                if (_maxCountReached && !exceeded)
                {
                    // The re-enable threshold is 80% of the maximum, using integer arithmetic. For
                    // example, a maximum of 50 gives 40, and a maximum of 7 gives 560/100, which
                    // is 5.
                    var max = _userPreferenceCacheService.General.MaxPendingRecordingCount * 80/ 100;
                    // With a maximum of 50: a count of 51 disables and latches. Dropping to 45
                    // keeps the user disabled, because 45 is above 40. Reaching 40 or below clears
                    // both the flag and the latch.
                    if (_pendingRecordingsCount <= max)
                    {
                        HasPendingRecordings = false;
                        _maxCountReached = false;
                    }
                    else
                    {
                        _logService.Info($"Trader disabled since it reached max pending recordings={_pendingRecordingsCount}");
                        // Still between the threshold and the maximum while latched, so the
                        // disabled state is kept. Because the flag is already true, setting it
                        // again does not re-run the disable path.
                        HasPendingRecordings = true;
                    }
                }
                else if (exceeded)
                {
                    _logService.Info($"Trader disabled since it reached max pending recordings={_pendingRecordingsCount}");
                    HasPendingRecordings = true;
                }
            }
        }

        public void OnLogin()
        {
            // Clears the flag and the count before anything else, so a session never starts
            // disabled. If the flag was set, clearing it runs the re-enable path.
            HasPendingRecordings = false;
            PendingRecordingsCount = 0;
            _maxCountReached = false;
            _callManager = _container.Resolve<ICallManager>();
            _recordingStorage = _userPreferenceCacheService.CallAnalytics.GetRecordingStorage();
            // Without voice recording, or without the firm's disable-on-failure flag, no polling
            // loop is started and the count stays at zero.
            if (!_userPreferenceCacheService.General.VoiceRecording ||
                !_userInfoCacheService.Value.LoginInfo.FirmRecordingFailureDisable)
                return;

            // Any loop from an earlier login is cancelled before a new source is created, so only
            // the newest source drives a loop.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
            // The loop keeps its own reference, so it still sees its own cancellation after
            // OnLogOff nulls the field or a later login replaces it.
            var localCancellationTokenSource = _cancellationTokenSource;
            _taskFactory.StartNew(() =>
            {
                while (true)
                {
                    try
                    {
                        if (localCancellationTokenSource?.IsCancellationRequested ?? false)
                            break;
                        // The count is assigned from this background task. That is why
                        // DisableButtons and EnableButtons marshal their work through the
                        // dispatcher.
                        PendingRecordingsCount = GetPendingRecordingsCount();
                        // While the user is disabled, each poll is logged at error level instead
                        // of info.
                        _logService.Log(HasPendingRecordings?LogLevel.Error:LogLevel.Info, 
                            $"{"Pending Recordings count="}{PendingRecordingsCount}", Loggers.Own, Loggers.DrameNix);
                        _taskFactory.Delay(TimeSpan.FromSeconds(WaitTimeInSecs), localCancellationTokenSource.Token).Wait();
                    }
                    catch (AggregateException aggEx)
                    {
                        _logService.Error(aggEx, "");
                        foreach (var ex in aggEx.Flatten().InnerExceptions)
                        {
                            _logService.Error(ex, "DORBEDEX Reporting service stopped, message=" + ex.Message);
                        }
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Any other exception is only logged, and the next iteration starts
                        // straight away without the 60-second delay.
                        _logService.Error(ex,"");
                    }
                }
            });
        }

        public int GetPendingRecordingsCount()
        {
            // The storage mode comes from the value read at login.
            switch (_recordingStorage)
            {
                case RecordingStorage.Local:
                    // With local storage, only the upload queue is counted.
                    return _blockingFileCollection.Count();
                case RecordingStorage.Cloud:
                case RecordingStorage.Both:
                {
                    // Retry-service and queue entries are compared by extensionless name, so one
                    // recording held in both places counts once.
                    var recordingsInUploadRetry = _callRecordUploadRetryService.RecordingNames().Select(Path.GetFileNameWithoutExtension);
                    var recordingsInBlockingQueue = _blockingFileCollection.RecordingNames().Select(Path.GetFileNameWithoutExtension);
                    // Union also removes duplicates within each list. For example, a retry list of
                    // a.opus and b.opus with a queue of b.mp4 and c.opus gives a, b, c, a count of
                    // 3.
                    return recordingsInUploadRetry.Union(recordingsInBlockingQueue).Count();
                }
            }

            // Any storage value other than the three handled cases counts as zero pending, so it
            // can never trigger a disable.
            return 0;
        }
        

        private void DisableButtons()
        {
            try
            {
                // The catch below covers only the BeginInvoke call itself. Exceptions thrown
                // inside the queued action happen later on the dispatcher thread and are not
                // caught here.
                _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Releases every active button first, then clears the floating pagination and
                    // marks each button view model and group offline.
                    _buttonStore.GlobalRelease(false, null, false);
                    _paginationFloatManager.RemoveFloatAndClear();
                    foreach (var dialPadItem in _buttonStore.Buttons)
                    {
                        if (dialPadItem is ButtonViewModel buttonViewModel)
                            buttonViewModel.SetOffline();
                    }
                    foreach (var groupDialPadItem in _groupStore.Groups)
                        groupDialPadItem.SetOffline();
                    // Only the configured dial-tone product is shut down: the PBX is stopped, or
                    // the cloud dial tone activity record is logged off and its extensions
                    // unsubscribed.
                    if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Pbx)
                        _pbxStartManager.StopPbx(true);
                    else if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CDT)
                    { 
                        _cloudDialToneActivityRecordService.OnLogOff();
                        _cdtManager?.UnSubscribe(_cdtManager.Extensions);
                    }

                    // Finally logs off the button board, takes the cloud hub offline, publishes a
                    // microphone-off event and unregisters intercom instant messaging.
                    _buttonBoardService.OnLogOff();
                    _cloudHubService.SetOffline();
                    _eventAggregator.GetEvent<MicrophoneStateChanged>().Publish(false);
                    _dynamicIntercomService.UnRegisterInstantMessage();
                }));
            }
            catch (System.Exception e)
            {
                _logService.Error(e, "An error occured while disabling buttons, message=" + e.Message);
            }
        }

        private void EnableButtons()
        {
            try
            {
                // Re-enables in roughly the reverse order of DisableButtons. It reconnects the
                // device and cloud hub, resubscribes the button view models, then restores only
                // the configured dial-tone product.
                _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _buttonBoardService.ConnectToDevice();
                    _cloudHubService.OnLogOn();
                    SubscribeToButtonVMs();
                    if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CDT)
                    {
                        // Cloud dial tone buttons are rebuilt from speed dials plus every
                        // extension appearance before the extensions are resubscribed.
                        _cloudHubService.SetupButtons(_cdtManager.SpeedDials
                            .OfType<IDialPadItem>()
                            .Union(_cdtManager.Extensions.SelectMany(e => e.Appearances)));
                        // With the subscribe option on, extensions are subscribed in one batch
                        // call; otherwise the parameterless subscribe is used.
                        if (_userPreferenceCacheService.General.EnableSubscribeOpt)
                            _cdtManager.SubscribeToExtensionsBatch(_cdtManager.Extensions);
                        else
                            _cdtManager.SubscribeToExtensions();
                    }
                    else if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Pbx)
                        _pbxStartManager.StartPbxAsync();
                    // Intercom messaging and group online state come back last, after the product
                    // has been restarted.
                    _dynamicIntercomService.RegisterInstantMessage();
                    foreach (var groupViewModel in _groupStore.Groups)
                        groupViewModel.SetOnline();
                }));
            }
            catch (System.Exception e)
            {
                _logService.Error(e, "An error occured while enabling buttons, message=" + e.Message);
            }
        }

        public void SubscribeToButtonVMs()
        {
            // Non-intercom buttons always pass this filter. Intercoms of Multicast or TxOnly type
            // are excluded from every subscription below.
            var buttons = _buttonStore.Buttons.Where(b => !(b is IIntercomViewModelBase intercom) ||
                                                          (intercom.IntercomType != IntercomType.Multicast &&
                                                           intercom.IntercomType != IntercomType.TxOnly)).ToList();
            var recEnabledRingdowns = buttons.OfType<RingDownViewModel>().ToList();
            foreach (var r in recEnabledRingdowns)
            {
                // Each ringdown gets its gateway initialised individually, with the final two
                // flags false.
                r.InitializeGateway(_userPreferenceCacheService.General.GlobalMute, _privacyService.IsPrivacyDefaultOn, false, false);
            }
            // At most the first 600 ringdowns are batch-subscribed.
            var ringdowns = recEnabledRingdowns.Count > 600 ? recEnabledRingdowns.Take(600).ToList() : recEnabledRingdowns.Take(600).ToList();
            if (ringdowns.Count > 0)
            {
                // One batch call per InitiallyRecorded value, so a mix of recorded and unrecorded
                // ringdowns gives at most two calls.
                foreach (var i in ringdowns.GroupBy(r => r.InitiallyRecorded))
                {
                    var recorded = i.Key;
                    _gatewayService.SubscribeMultipleRingdowns(
                        i.Select(r => r.ToBatchSubscribeItem(false)).ToList(), recorded);
                }
            }

            var isBulkSubscription = _userPreferenceCacheService.General.EnableSubscribeOpt;
            // With throttling on, shoutdowns are initialised one by one on a background task with
            // a 1.5-second pause after each. Ten shoutdowns take about 15 seconds, and this method
            // returns before they finish.
            if (_userPreferenceCacheService.General.EnableButtonThrottle)
            {
                _taskFactory.StartNew(() =>
                {
                    foreach (var s in buttons.OfType<ShoutDownViewModel>())
                    {
                        // The effective mute is on only when global mute is on and the button is
                        // not excluded from it.
                        s.InitializeGateway(!s.Button.GlobalMuteExcluded && _userPreferenceCacheService.General.GlobalMute,
                            _privacyService.IsPrivacyDefaultOn,
                            _userPreferenceCacheService.General.AudioHistoryEnableShoutdowns, true);
                        Thread.Sleep(1500);
                    }
                });
            }
            else
            {
                var shoutDowns = buttons.OfType<ShoutDownViewModel>().ToList();
                foreach (var s in shoutDowns)
                {
                    // In bulk mode the last argument is false and the shoutdowns are subscribed by
                    // the grouped calls below; otherwise it is true and no batch call follows.
                    s.InitializeGateway(!s.Button.GlobalMuteExcluded && _userPreferenceCacheService.General.GlobalMute,
                        _privacyService.IsPrivacyDefaultOn, 
                        _userPreferenceCacheService.General.AudioHistoryEnableShoutdowns,
                        !isBulkSubscription);
                }
                if (isBulkSubscription)
                {
                    // Shoutdowns are grouped by effective mute, recorded state and resolved audio
                    // device target, and each distinct combination gets one batch subscription.
                    foreach (var i in shoutDowns.GroupBy(x => (
                        _userPreferenceCacheService.General.GlobalMute && !x.Button.GlobalMuteExcluded,
                        x.InitiallyRecorded, x.AudioDeviceSelected.ToAudioDeviceTarget(_audioDeviceManager.IncomingCallDevice))))
                    {
                        var gmute = i.Key.Item1;
                        var recorded = i.Key.Item2;
                        var audioDeviceSelected = i.Key.Item3;
                        _gatewayService.SubscribeMultipleShoutdowns(
                            i.Select(r => r.ToBatchSubscribeItem(_userPreferenceCacheService.General.AudioHistoryEnableShoutdowns)).ToList(),
                            gmute, (int)audioDeviceSelected, recorded);
                    }
                }
            }

            var intercoms = buttons.OfType<IntercomViewModel>().ToList();
            // Intercoms use the separate intercom mute setting, with no per-button exclusion.
            var globalMute = _userPreferenceCacheService.General.IntercomMute;
            foreach (var i in intercoms)
            {
                i.InitializeGateway(globalMute, _privacyService.IsPrivacyDefaultOn,
                    _userPreferenceCacheService.General.AudioHistoryEnableShoutdowns, !isBulkSubscription);
            }
            // Batching intercoms depends only on the subscribe option, whether or not throttling
            // is on.
            if (isBulkSubscription)
            {
                foreach (var i in intercoms.GroupBy(x => x.InitiallyRecorded))
                {
                    var recorded = i.Key;
                    _gatewayService.SubscribeMultipleIntercoms(
                        i.Select(r => r.ToBatchSubscribeItem(_userPreferenceCacheService.General.AudioHistoryEnableIntercoms)).ToList(),
                        globalMute, recorded);
                }
            }

            // Non-multicast hoots are always initialised individually with the last argument true,
            // so they are never batched.
            var hoots = buttons.OfType<NonMultiCastHootViewModel>().ToList();
            foreach (var h in hoots)
            {
                h.InitializeGateway(!h.Button.GlobalMuteExcluded && _userPreferenceCacheService.General.GlobalMute,
                    _privacyService.IsPrivacyDefaultOn, false, true);
            }
        }

        

        public void OnLogOff()
        {
            // Clearing the flag first means a user who was disabled is re-enabled on log off.
            HasPendingRecordings = false;
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            // Nulling the field stops a later OnLogin from calling Cancel or Dispose on a source
            // that has already been disposed.
            _cancellationTokenSource = null;
        }
    }
}
