/*
 * Coordinates cloud dial tone lines: it holds the injected services and the speed-dial and
 * extension collections, and reacts to gateway events for the extensions' line appearances.
 * Gateway instant messages whose Ref starts with "CDT_" are routed by message kind to response
 * handlers. A line appearance lock response either takes a failure path (notify, reject a pending
 * remote call, clear the speed dial's requesting flag) or dials on the matched idle appearance
 * through the button store's connection strategy and records the start in call history.
 * Recording-on-demand updates set an appearance's recording flag and refresh its warning-tone
 * sessions, and expired wave files are matched back to the appearance whose recording they belong
 * to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using C9ButtonBoard.Contracts.Services;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.ActivityRecord;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.RemoteControl;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DalbeDex.Common.Components.Services.DialPlanServices;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.RemoteControl;
using DrameNix.Common.Services;
using DrameNix.Common.UserInterfaceControl;
using DrameNix.Contracts;
using DrameNix.Contracts.Pagination;
using C9StateMachine;
using QuabeVia.Components.ExtensionAppearances;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;

namespace C9CallTypes.CloudDialTone.Services
{
    public partial class CdtManager : BindableBase, ICdtManager, ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>, IRegistrable
    {
        private readonly ILogService _logService;

        private readonly IGatewayService _gatewayService;
        private readonly INotificationService _notificationService;
        /// <summary>
        /// Starts at zero; no code here reads or changes it.
        /// </summary>
        private int _registerCount = 0;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ITaskFactory _taskFactory;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IAppSettingsService _appSettingsService;
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// Resolved on first access to Value; both lock-response paths go through it to run the
        /// connection strategy and its ExecuteResult callback.
        /// </summary>
        private Lazy<IButtonStore> _buttonStore;
        private Lazy<C9CallTypes.Group.Contracts.IGroupStore> _groupStore;
        private bool _isRegistered;
        private readonly IDialPlanService _dialPlanService;
        private readonly ICdtInstantMessageService _cdtInstantMessageService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IPaginationFloatManager _paginationFloatManager;
        private readonly ICloudDialToneActivityRecordService _cloudDialToneActivityRecordService;
        private readonly IProtobufService _protobufService;
        private readonly IDndService _dndService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IConnectionStore _connectionStore;
        private readonly IWarningToneService _warningToneService;
        private readonly IRestCallService _restCallService;
        private readonly IUIClickModeService _uiClickModeService;
        private readonly ICdtUnsupervisedConferenceManager _unsupervisedConferenceManager;
        private bool _useCdtDivertIcon;
        private CdtRegistrationStatus _registrationStatus;

        /// <summary>
        /// Read through Value only on the successful dial path, to add the HsStart call history
        /// entry.
        /// </summary>
        private Lazy<ICallHistoryService> _callHistoryService;
        private Lazy<IWaveFileExpirationManager> _waveFileExpirationManager;

        /// <summary>
        /// Built in the constructor so the container is asked for the remote controller manager
        /// only when a reject is first sent, not while this manager is constructed.
        /// </summary>
        private readonly Lazy<IRemoteControllerManager> _remoteControllerManager;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly ISoundPlayer _soundPlayer;
        private readonly ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel> _cdtRemoteStatusUploader;
        private readonly IAudioPlayerFactory _audioPlayerFactory;
        private readonly IUserInterfaceControlService _userInterfaceControlService;

        /// <summary>
        /// Stores every dependency and creates empty speed-dial and extension collections. Only
        /// after that does it subscribe to the two gateway events, so the handlers always find
        /// Extensions set. No other work runs here.
        /// </summary>
        public CdtManager(
            ILogService logService,
            IContactsRepository contactsRepository,
            IGatewayService gatewayService,
            IAudioDeviceManager audioDeviceManager,
            ISoundPlayer soundPlayer,
            ICdtExtensionService extensionService,
            INotificationService notificationService,
            IUserPreferenceCacheService userPreferenceCacheService,
            ITaskFactory taskFactory,
            IDispatcherProvider dispatcherProvider,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IAppSettingsService appSettingsService,
            IContainerProvider containerProvider,
            IDialPlanService dialPlanService,
            IDialogService dialogService,
            IRingtoneService ringtoneService,
            ICdtInstantMessageService cdtInstantMessageService,
            ICloudHubService cloudHubService,
            IPaginationFloatManager paginationFloatManager,
            ICloudDialToneActivityRecordService cloudDialToneActivityRecordService,
            IEventAggregator eventAggregator,
            IProtobufService protobufService,
            IDndService dndService,
            IPrivacyService privacyService,
            IUserInfoCacheService userInfoCacheService,
            IConnectionStore connectionStore,
            IWarningToneService warningToneService,
            IRecordingOnDemandService recordingOnDemandService,
            IRestCallService restCallService,
            IUIClickModeService uiClickModeService,
            ICdtUnsupervisedConferenceManager unsupervisedConferenceManager,
            IButtonBoardService buttonBoardService,
            ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel> cdtRemoteStatusUploader,
            IAudioPlayerFactory audioPlayerFactory,
            IUserInterfaceControlService userInterfaceControlService)
        {
            _logService = logService;
            SpeedDials = new ObservableCollection<ICdtSpeedDialViewModel>();
            Extensions = new ObservableCollection<ICdtExtensionViewModel>();
            ContactsRepository = contactsRepository;
            _gatewayService = gatewayService;
            AudioDeviceManager = audioDeviceManager;
            _soundPlayer = soundPlayer;
            ExtensionService = extensionService;
            _notificationService = notificationService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _taskFactory = taskFactory;
            _dispatcherProvider = dispatcherProvider;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _appSettingsService = appSettingsService;
            _containerProvider = containerProvider;
            _dialPlanService = dialPlanService;
            _cdtInstantMessageService = cdtInstantMessageService;
            _cloudHubService = cloudHubService;
            _paginationFloatManager = paginationFloatManager;
            _cloudDialToneActivityRecordService = cloudDialToneActivityRecordService;
            EventAggregator = eventAggregator;
            _protobufService = protobufService;
            _dndService = dndService;
            _userInfoCacheService = userInfoCacheService;
            PrivacyService = privacyService;
            _connectionStore = connectionStore;
            _warningToneService = warningToneService;
            _restCallService = restCallService;
            _uiClickModeService = uiClickModeService;
            _unsupervisedConferenceManager = unsupervisedConferenceManager;
            _buttonBoardService = buttonBoardService;
            _cdtRemoteStatusUploader = cdtRemoteStatusUploader;
            _audioPlayerFactory = audioPlayerFactory;
            _userInterfaceControlService = userInterfaceControlService;
            // The factory captures _containerProvider, which is assigned a few lines above, so the
            // lambda always has a provider when it runs.
            _remoteControllerManager = new Lazy<IRemoteControllerManager>(() => _containerProvider.Resolve<IRemoteControllerManager>());
            RecordingOnDemandService = recordingOnDemandService;
            DialogService = dialogService;
            RingtoneService = ringtoneService;

            // From here the gateway can call both handlers, possibly before any extension is
            // added; the recording handler then finds no appearance and does nothing.
            _gatewayService.InstantMessage += GatewayServiceOnInstantMessage;
            _gatewayService.RecordingOnDemandUpdated += GatewayServiceOnRecordingOnDemandUpdated;

            // Every manager starts out with no line assigned.
            RegistrationStatus = CdtRegistrationStatus.AllUnassigned;
        }

        public IEventAggregator EventAggregator { get; }

        public IAudioDeviceManager AudioDeviceManager { get; }

        public IDialogService DialogService { get; }

        public IContactsRepository ContactsRepository { get; }

        public IRingtoneService RingtoneService { get; }

        public IPrivacyService PrivacyService { get; }

        /// <summary>
        /// Only this class can assign it; no code here sets it, so it stays null until something in
        /// the class assigns it.
        /// </summary>
        public IEnumerable<ICdtExtensionViewModel> OutboundExtensions { get; private set; }

        public ICdtExtensionService ExtensionService { get; }

        public IRecordingOnDemandService RecordingOnDemandService { get; }

        public IButtonBoardService ButtonBoardService { get
            {
                return _buttonBoardService;
            }
        }

        /// <summary>
        /// Routes CDT instant messages by kind. A null Ref makes the conditional yield null, which
        /// is not true, so such messages return early along with every Ref lacking the "CDT_"
        /// prefix.
        /// </summary>
        private void GatewayServiceOnInstantMessage(InstantMessage msg)
        {
            if (msg.Ref?.StartsWith("CDT_") != true)
            {
                return;
            }
            // Each case uses the non-null pattern plus a guard, so only the message predicates
            // decide. The first matching case wins, so if a message satisfies several predicates
            // the earlier handler runs alone; a message matching none is dropped silently.
            switch (msg.Ref)
            {
                case { } when msg.IsAppearanceConfirmation():
                    ProcessLineAppearanceLockResponse(msg);
                    break;
                case { } when msg.IsSplitLegTwo():
                    ProcessSplitLegTwoResponse(msg);
                    break;
                case { } when msg.IsConferenceConfirmation():
                    ProcessCompleteConferenceResponse(msg);
                    break;
                case { } when msg.IsConferenceSfuConfirmation():
                    ProcessCompleteSfuConferenceResponseIm(msg);
                    break;
                case { } when msg.IsUnsupervisedConferenceConfirmation():
                    ProcessCompleteUnsupervisedConferenceResponseIm(msg);
                    break;
                case { } when msg.IsTransferConfirmation():
                    ProcessCompleteTransferResponse(msg);
                    break;
                case { } when msg.IsMuteRequest():
                    ProcessMuteResponse(msg);
                    break;
                case { } when msg.IsAutoDropRequest():
                    ProcessAutoDropResponse(msg);
                    break;
            }
        }

        /// <summary>
        /// Handles recording-on-demand updates from the gateway for appearances that belong to this
        /// manager's extensions.
        /// </summary>
        private void GatewayServiceOnRecordingOnDemandUpdated(object sender, SocketObject e)
        {
            // Matches the appearance reference to the socket object name ignoring case, so "Ab1"
            // matches "AB1"; if several appearances match, the first in extension order is used,
            // and Extensions being null yields no match.
            var appearance = Extensions?.SelectMany(x => x.Appearances).FirstOrDefault(app => string.Equals(app.C9RefNum, e.SoName, StringComparison.InvariantCultureIgnoreCase));

            if (appearance != null)
            {
                // The recorder is logged and then attached to the event object, so later consumers
                // of the same event see the same recorder.
                var recorder = new SocketObjectRecorder(e.SoName, RecorderReason.SocketObjectEvent);
                _logService.Info(recorder.GenerateMessage(e, RecordedWhen.SocketObjectReceived), Loggers.Recording);
                e.SocketObjectRecorder = recorder;
                // Recording counts as on only when the gateway supplies a file name; null or empty
                // turns it off, and the activity record service receives the same file name.
                appearance.IsRecordingOn = !string.IsNullOrEmpty(e.RecFilename);
                _cloudDialToneActivityRecordService.RecordingOnDemandChanged(appearance, e, e.RecFilename);

                // Keeps only other people's live participants: conference, gateway and the local
                // user's sessions are removed, and a remaining session counts only if its channel
                // is active and its mic is on.
                var connectedSessions = e.Sessions
                    .ExcludeConference()
                    .ExcludeGateway()
                    .ExcludeUser(_userInfoCacheService.Value.UserName)
                    .Where(p => p.IsChannelActive() && p.IsMicOn())
                    .ToList();
                var gatewaySession = e.Sessions.GatewaySession();
                // The gateway session goes in separately, with the recording flag just computed,
                // so the warning tone reflects this update.
                appearance.UpdateWarningToneSession(connectedSessions, gatewaySession, appearance.IsRecordingOn);
            }
        }

        /// <summary>
        /// Links an expired wave file back to the appearance that recorded it so its activity
        /// record can rotate to the new file.
        /// </summary>
        private void RotateAudioRecordingFileByDevice(object sender, WaveFileExpiredArgs args)
        {
            // Only file names starting with "cDt-" belong to cloud dial tone recordings; every
            // other name is ignored.
            if (!args.FileName.StartsWith("cDt-"))
            {
                return;
            }

            // Drops the last dash-separated part to get the recording's base name: "cDt-x-3"
            // splits into "cDt", "x", "3" and rejoins as "cDt-x". The prefix check guarantees at
            // least one dash, so the base is never empty.
            var split = args.FileName.Split('-');
            var matchedFile = string.Join("-", split.Take(split.Length - 1));

            // The appearance must use the same audio device as the expired file and have a
            // recording file that begins with that base name; an appearance with no recording file
            // never matches.
            var appearance = Extensions.SelectMany(e => e.Appearances).FirstOrDefault(a => a.AudioDeviceType == args.AudioDeviceTarget && (a.RecordingFile?.StartsWith(matchedFile) ?? false));
            if(appearance != null)
            {
                _cloudDialToneActivityRecordService.RotateRecordingFile(appearance, args.FileName);
            }
        }

        /// <summary>
        /// Handles the gateway's answer to a line appearance lock request, either giving up on the
        /// call or dialing on the locked appearance.
        /// </summary>
        private void ProcessLineAppearanceLockResponse(InstantMessage msg)
        {
            // Uses ordinal equality here, unlike the case-insensitive match used for recording
            // updates, so the reference must match exactly.
            var matched = Extensions.SelectMany(e => e.Appearances).FirstOrDefault(a => a.C9RefNum == msg.VcName);

            // A gateway error and an unknown appearance take the same failure path. The redial
            // failure is toasted only when the Reason is exactly "Redial"; otherwise it is published.
            if (msg.Status == InstantMessageStatus.Failed || matched == null)
            {
                _logService.Warn("Cannot find appearance " + msg.StatusMsg);
                _notificationService.ToastOrPublish(
                    "Call Failed: No Available Line Instance", NotificationLevel.Error,
                    "Redial Failed",
                    $"Button: {msg.Note}",
                    true, allowToast: msg.Reason == "Redial");

                // Runs the connection strategy in Redial mode with no appearance, so the pending
                // request can be found and its side effects undone in the callback.
                _buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtLaConnectionResponseResult>(new CdtLaConnectionResponseRequest(msg.Ref,
                    null,
                    CloudDialToneInvokeMode.Redial,
                    null,
                    InvokeSource.AppearanceResponse)
                {
                    ExecuteResult = (result) =>
                    {
                        // A request started by a remote CTI initiate-call gets a reject with the
                        // server code and the same failure text the user sees; a local request
                        // sends nothing.
                        var initiateCall = result.MatchedRequest?.CtiInitiateCallRequest;
                        if (initiateCall != null)
                        {
                            var rejectMessage = CdtRemoteHandler.GetRejectMessage(initiateCall, RejectionCode.CodeServer, "Call Failed: No Available Line Instance");
                            _remoteControllerManager.Value.SendReject(rejectMessage);
                        }
                        // Clears the speed dial's IsRequesting flag after the failed lock.
                        if (result.MatchedRequest?.SpeedDialInvokedFrom != null)
                        {
                            result.MatchedRequest.SpeedDialInvokedFrom.IsRequesting = false;
                        }
                    }
                });
            }
            else
            {
                // Passes the matched appearance in SelectLine mode; all dialing happens inside the
                // callback, after the strategy picks the appearance and device to connect.
                _buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtLaConnectionResponseResult>(new CdtLaConnectionResponseRequest(msg.Ref,
                    matched,
                    CloudDialToneInvokeMode.SelectLine,
                    null,
                    InvokeSource.AppearanceResponse)
                {
                    ExecuteResult = (responseResult) =>
                    {
                        var request = responseResult.MatchedRequest;
                        // Nothing is dialed unless a pending request matched, the chosen target
                        // wraps a CdtExtensionAppearanceModel, and that appearance is idle; in
                        // every other case the response has no effect.
                        if (request != null)
                        {
                            if (responseResult.ToConnect?.Underlying is CdtExtensionAppearanceModel app)
                            {
                                if (app.State.IsIdle)
                                {
                                    // Copies post-dial digits and the number being called onto the
                                    // appearance before dialing, so they are in place when the
                                    // call state changes.
                                    app.PostDial = request.PostDial;
                                    app.PreConnectedFarendNumber = request.Number;

                                    if (request.SpeedDialInvokedFrom != null)
                                    {
                                        // Ties the speed dial to the chosen device and appearance,
                                        // and links in both directions, so each side can reach the
                                        // other during the call.
                                        request.SpeedDialInvokedFrom.AudioDeviceType = responseResult.ToConnect.Device;
                                        request.SpeedDialInvokedFrom.LineAppearanceModel = app;
                                        request.SpeedDialInvokedFrom.LineAppearanceModel.Link(request.SpeedDialInvokedFrom);
                                    }

                                    // Recording is applied only when the button allows recording
                                    // on demand and the request carries an explicit choice;
                                    // otherwise the appearance keeps its current recording
                                    // settings and the gateway is not told anything.
                                    if (RecordingOnDemandService.RecordingOnDemandEnabledForButton(app))
                                    {
                                        if (request.RecordingOnDemand.HasValue)
                                        {
                                            app.RecordingOnDemand = request.RecordingOnDemand.Value;
                                            app.IsRecordingOn = app.RecordingOnDemand;
                                            _gatewayService.EnableRecordingForChannel(app.C9RefNum, request.RecordingOnDemand.Value);
                                        }
                                    }

                                    if (request.BoxOnInfo != null)
                                    {
                                        app.BoxOnInfo = request.BoxOnInfo;
                                    }

                                    // The speed dial's privacy setting overrides the request's
                                    // whenever the call came from a speed dial. Both trailing
                                    // flags come from whether box-on info is present, so they are
                                    // always equal. The device is the one the strategy chose.
                                    _gatewayService.CloudDialToneDial(app.C9RefNum, request.Number, true, request.SpeedDialInvokedFrom?.Privacy ?? request.Privacy, HoldTypeEnum.HoldOff,
                                        responseResult.ToConnect.Device, request.BoxOnInfo != null, request.BoxOnInfo != null);

                                    // Logs the call start (HsStart) using the display name of the
                                    // extension found by the lock response's reference, the caller
                                    // ID, and the number as originally entered rather than the
                                    // dialed one.
                                    _callHistoryService.Value.UpdateCloudDialToneHistory(app.C9RefNum, 
                                        new[] { CdtTransitionAction.HsStart }, 
                                        matched.ExtensionViewModel.DisplayName, 
                                        app.CallerId, 
                                        request.OriginalNumber, 
                                        true,
                                        app.AppearanceInstanceLabel);
                                }
                            }
                        }
                    }
                });
            }
        }
    }
}
