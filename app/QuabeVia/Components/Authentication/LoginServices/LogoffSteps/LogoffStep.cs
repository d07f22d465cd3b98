/*
 * Performs the main client-side log-off. It starts the main view's log-off and then tells a long,
 * fixed sequence of services and views to log off, collecting the TaskCompletionSource objects
 * that some of them return. Those sources, plus the one the main view task yields, are awaited
 * together, but the wait is capped by a 60-second delay that logs each task's status. Only after
 * that wait are function keys, the product type, refresh login and wave-file expiry torn down. The
 * step reports Success whenever it gets to the end, because nothing in it catches exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using C9CallTypes.AudioBroadcast.Contracts;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Concurrency;
using DrameNix.Common.ProductType;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.VoiceRecording;
using QuabeVia.Components.Transcription;
using DrameNix.Common.Components.MediaLogUpload;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.RemoteControl;
using DrameNix.Common.DialPadState;
using QuabeVia.Components;

namespace QuabeVia.Components.Authentication.LoginServices.LogoffSteps
{
    public class LogoffStep : ILogoffStep
    {
        /// <summary>
        /// Supplies the WhenAll, WhenAny and DelayAndContinue combinators used to build the bounded
        /// wait near the end of StartAsync.
        /// </summary>
        private readonly ITaskFactory _taskFactory;
        private readonly ILogonLogoffServiceApi _logonLogoffServiceApi;
        private readonly ISoftLoginService _softLoginService;
        private readonly IWarningToneService _warningToneService;
        private readonly IRefreshLoginService _refreshLoginService;
        private readonly ISoundPlayer _soundPlayer;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IBroadcastService _broadcastService;
        private readonly ITranscriptionService _transcriptionService;
        private readonly IButtonBoardPresenter _buttonBoardPresenter;
        private readonly ICallHistoryService _callHistoryService;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly C9CallTypes.Intercom.Contracts.Services.IIntercomService _intercomService;
        private readonly IDeviceExclusivityService _deviceExclusivityService;
        private readonly IIpMonitor _ipMonitor;
        private readonly C9CallTypes.Intercom.Contracts.Services.UserService.IDynamicIntercomUserService _dynamicIntercomUserService;
        private readonly IPaginationService _paginationService;
        private readonly INotificationService _notificationService;
        private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
        private readonly IWaveFileExpirationManager _waveFileExpiringTimer;
        private readonly C9CallTypes.CloudDialTone.Contracts.Services.ICdtExtensionService _cdtExtensionService;
        private readonly C9CallTypes.CloudDialTone.Contracts.ActivityRecord.ICloudDialToneActivityRecordService
            _cloudDialToneActivityRecordService;
        private readonly C9CallTypes.Intercom.Contracts.ActivityRecord.IIntercomActivityRecordService _intercomActivityRecordService;
        private readonly IButtonStore _buttonStore;
        private readonly IRecordingStatusService _recordingStatusService;
        private readonly IRecordingLocationService _recordingLocationService;
        private readonly IFunctionKeyService _functionKeyService;
        private readonly ILogOffScheduler _logOffScheduler;
        private readonly IVoiceRecordingService _voiceRecordingService;
        private readonly IAudioProfileService _audioProfileService;
        private readonly IMediaLogService _mediaLogService;
        private readonly ITraderProductTypeService _traderProductTypeService;
        private readonly ILogService _logService;
        private readonly IRemoteControllerManager _remoteControllerManager;

        public LogoffStep(
            ITaskFactory taskFactory,
            ILogonLogoffServiceApi logonLogoffServiceApi,
            ISoftLoginService softLoginService,
            IWarningToneService warningToneService,
            IRefreshLoginService refreshLoginService,
            ISoundPlayer soundPlayer,
            IButtonBoardService buttonBoardService,
            IBroadcastService broadcastService,
            ITranscriptionService transcriptionService,
            IButtonBoardPresenter buttonBoardPresenter,
            ICallHistoryService callHistoryService,
            IAudioDeviceManager audioDeviceManager,
            C9CallTypes.Intercom.Contracts.Services.IIntercomService intercomService,
            IDeviceExclusivityService deviceExclusivityService,
            IIpMonitor ipMonitor,
            C9CallTypes.Intercom.Contracts.Services.UserService.IDynamicIntercomUserService dynamicIntercomUserService,
            IPaginationService paginationService,
            INotificationService notificationService,
            ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory,
            IWaveFileExpirationManager waveFileExpiringTimer,
            C9CallTypes.CloudDialTone.Contracts.Services.ICdtExtensionService cdtExtensionService,
            C9CallTypes.CloudDialTone.Contracts.ActivityRecord.ICloudDialToneActivityRecordService
                cloudDialToneActivityRecordService,
            C9CallTypes.Intercom.Contracts.ActivityRecord.IIntercomActivityRecordService intercomActivityRecordService,
            IButtonStore buttonStore,
            IRecordingStatusService recordingStatusService,
            IRecordingLocationService recordingLocationService,
            IFunctionKeyService functionKeyService,
            ILogOffScheduler logOffScheduler,
            IVoiceRecordingService voiceRecordingService,
            IAudioProfileService audioProfileService,
            IMediaLogService mediaLogService,
            ITraderProductTypeService traderProductTypeService,
            ILogService logService,
            IRemoteControllerManager remoteControllerManager)
        {
            _taskFactory = taskFactory;
            _logonLogoffServiceApi = logonLogoffServiceApi;
            _softLoginService = softLoginService;
            _warningToneService = warningToneService;
            _refreshLoginService = refreshLoginService;
            _soundPlayer = soundPlayer;
            _buttonBoardService = buttonBoardService;
            _broadcastService = broadcastService;
            _transcriptionService = transcriptionService;
            _buttonBoardPresenter = buttonBoardPresenter;
            _callHistoryService = callHistoryService;
            _audioDeviceManager = audioDeviceManager;
            _intercomService = intercomService;
            _deviceExclusivityService = deviceExclusivityService;
            _ipMonitor = ipMonitor;
            _dynamicIntercomUserService = dynamicIntercomUserService;
            _paginationService = paginationService;
            _notificationService = notificationService;
            _speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            _waveFileExpiringTimer = waveFileExpiringTimer;
            _cdtExtensionService = cdtExtensionService;
            _cloudDialToneActivityRecordService = cloudDialToneActivityRecordService;
            _intercomActivityRecordService = intercomActivityRecordService;
            _buttonStore = buttonStore;
            _recordingStatusService = recordingStatusService;
            _recordingLocationService = recordingLocationService;
            _functionKeyService = functionKeyService;
            _logOffScheduler = logOffScheduler;
            _voiceRecordingService = voiceRecordingService;
            _mediaLogService = mediaLogService;
            _traderProductTypeService = traderProductTypeService;
            _logService = logService;
            _audioProfileService = audioProfileService;
            _remoteControllerManager = remoteControllerManager;
        }

        /// <summary>
        /// isShutDown is passed only to the button store's log-off. Every other call is made the
        /// same way for a shutdown and for a plain log-off.
        /// </summary>
        public async Task<StepResult> StartAsync(bool isShutDown)
        {
            var result = new StepResult();
            // Entries may be null, because a service can return no completion source; nulls are
            // filtered out before the wait.
            var pendingTasks =
                new List<TaskCompletionSource<object>>(); // For ease of splitting off some tasks to run all together

            // The main view log-off is started first but awaited only near the end. It therefore
            // runs alongside the whole sequence below. Its result is itself a completion source
            // that later joins the pending list.
            var mainViewModelTask = _logonLogoffServiceApi.LogOffMainView();

            _logService.Info($"MainViewModel OnLogOff Task Id: {mainViewModelTask.Id}");

            _softLoginService.LogOff();

            var buttonStoreOnLogOffTask = _buttonStore.OnLogOff(isShutDown);
            var cloudDialToneActivityRecordOnLogOff = _cloudDialToneActivityRecordService.OnLogOff();
            var intercomActivityRecordOnLogOffTask = _intercomActivityRecordService.OnLogOff();
            var warningToneOnLogOffTask = _warningToneService.OnLogOff();

            // The null-conditional reads let a service return null instead of a completion source;
            // in that case the logged id is simply empty.
            _logService.Info($"ButtonStore OnLogOff Task Id: {buttonStoreOnLogOffTask?.Task.Id}");
            _logService.Info($"CloudDialToneActivityRecordService OnLogOff Task Id: {cloudDialToneActivityRecordOnLogOff?.Task.Id}");
            _logService.Info($"IntercomActivityRecordService OnLogOff Task Id: {intercomActivityRecordOnLogOffTask?.Task.Id}");
            _logService.Info($"WarningToneService OnLogOff Task Id: {warningToneOnLogOffTask?.Task.Id}");

            // Possibly null sources are added as they are; the Select and Where before the wait
            // drop them.
            pendingTasks.Add(buttonStoreOnLogOffTask);
            pendingTasks.Add(cloudDialToneActivityRecordOnLogOff);
            pendingTasks.Add(intercomActivityRecordOnLogOffTask);
            pendingTasks.Add(warningToneOnLogOffTask);

            // These calls return nothing that is collected. They complete in this order before the
            // dial-plan product is checked.
            _soundPlayer.OnLogOff();
            _logonLogoffServiceApi.LogOffService(UiServicesWithLogOnLogOff.DialPadService);
            _recordingStatusService.OnLogOff();
            _recordingLocationService.OnLogOff();
            _logonLogoffServiceApi.LogOffService(UiServicesWithLogOnLogOff.NamedPipeService);

            // The speed-dial factory's log-off reports which dial-plan product was active, and
            // only that product's settings view is logged off. For any other value, neither
            // settings view is touched.
            var product = _speedDialExtensionManagerFactory.OnLogoff();
            if (product == DialPlanProduct.ClickToCall)
            {
                _logonLogoffServiceApi.LogOffView(UiViewsWithLogOnLogOff.ClickToCallSettings);
            }
            else if (product == DialPlanProduct.CloudDialTone)
            {
                _logonLogoffServiceApi.LogOffView(UiViewsWithLogOnLogOff.CloudDialToneSettings);
            }

            // Checking of the channel output level is stopped and awaited before the transcription
            // log-off is started.
            await _broadcastService.StopCheckingChannelOutputLevelAsync();
            var transcriptionServiceOnLogOffTask = _transcriptionService.OnLogOff();

            _logService.Info($"TranscriptionService OnLogOff Task Id: {transcriptionServiceOnLogOffTask?.Task.Id}");

            pendingTasks.Add(transcriptionServiceOnLogOffTask);

            // The remote controller log-off is awaited in full before the shell view model and the
            // button board presenter are logged off.
            await _remoteControllerManager.LogOffAsync();
            _logonLogoffServiceApi.LogOffView(UiViewsWithLogOnLogOff.ShellViewModel);
            _buttonBoardPresenter.OnLogOff();
            
            // Call history log-off finishes before the global search and call history views are
            // logged off.
            await _callHistoryService.OnLogOff();
            _logonLogoffServiceApi.LogOffView(UiViewsWithLogOnLogOff.GlobalSearch);
            _logonLogoffServiceApi.LogOffView(UiViewsWithLogOnLogOff.CallHistory);
            
            // From here on, every call is synchronous and runs in sequence while the collected
            // tasks and the main view task may still be in progress.
            _audioProfileService.LogOff();
            _audioDeviceManager.OnLogOff();
            _logonLogoffServiceApi.LogOffView(UiViewsWithLogOnLogOff.Groups);
            _intercomService.OnLogOff();
            _deviceExclusivityService.OnLogOff();
            _ipMonitor.OnLogOff();
            _dynamicIntercomUserService.OnLogOff();
            _buttonBoardService.OnLogOff();
            _logonLogoffServiceApi.LogOffView(UiViewsWithLogOnLogOff.CreateConnections);
            _logonLogoffServiceApi.LogOffService(UiServicesWithLogOnLogOff.ShellVisibilityService);
            _paginationService.OnLogOff();
            _notificationService.OnLogOff();
            _cdtExtensionService.OnLogoff();
            _logonLogoffServiceApi.LogOffService(UiServicesWithLogOnLogOff.ButtonConnectionManager);

            // The log-off scheduler, media log and toast notification manager are the last
            // components logged off before the main view task is awaited.
            _logOffScheduler.OnLogOff();
            _mediaLogService.OnLogoff();
            _logonLogoffServiceApi.LogOffService(UiServicesWithLogOnLogOff.ToastNotificationManager);
            // Awaiting only here lets the main view log-off overlap everything above. Its
            // completion source is added last. If the main view task faults, the exception leaves
            // StartAsync at this point and the remaining teardown does not run.
            pendingTasks.Add(await mainViewModelTask);

            // Null sources are dropped here. For example, if two of the six collected sources are
            // null, the wait covers four tasks.
            var tasks = pendingTasks.Select(t => t?.Task).Where(task => task != null).ToArray();

            // With no tasks left at all, the wait is skipped and execution goes straight to the
            // final teardown.
            if (tasks.Length > 0)
            {
                // WhenAny finishes as soon as either all tasks complete or 60 seconds pass. On a
                // timeout the log-off simply continues and does not cancel the unfinished tasks
                // here.
                await _taskFactory.WhenAny(_taskFactory.WhenAll(tasks),
                    _taskFactory.DelayAndContinue(System.TimeSpan.FromSeconds(60), _ =>
                    {
                        // Runs when the 60-second delay elapses. It logs every task's id and
                        // status so that work still pending at that point shows up in the log.
                        foreach (var task in tasks)
                        {
                            _logService.Info($"Task Id: {task.Id}. Status: {task.Status}");
                        }
                    }));
            }

            // These teardown calls run only after the bounded wait, so they follow either every
            // collected task or the 60-second timeout, whichever comes first.
            _functionKeyService.OnLogOff();
            _traderProductTypeService.OnTearDownProductType();
            _refreshLoginService.OnLogOff();
            _waveFileExpiringTimer.OnLogOff();
            // Success is set unconditionally. A timeout in the wait above does not change the
            // result.
            result.ResultCode = LoginStepResultCode.Success;

            return result;
        }
    }
}
