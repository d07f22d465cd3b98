/*
 * Routes gateway traffic for cloud dial tone lines onto extension appearances. The constructor
 * stores its services, creates empty speed dial and extension collections, subscribes to the
 * gateway's instant message and recording-on-demand events, and starts in the AllUnassigned
 * registration state. Instant messages whose Ref begins with "CDT_" are sent by kind to response
 * handlers. The line lock and conference handlers do not act directly: each passes a request to
 * the button store's OnConnectionStrategyInvoke, and its ExecuteResult callback then issues the
 * gateway dial, mute, volume and device commands. _buttonStore and _callHistoryService are read
 * through .Value, so they must hold instances before any confirmation message is handled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using C9Media;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DalbeDex.Common.Components.Services.DialPlanServices;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrariRia.Dto;
using C9RemoteContracts.Messages;
using C9RemoteContracts.Services.Ncts.DialTone;
using DrameNix.Common;
using DrameNix.Common.Components.Ani;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Directory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.IO;
using DrameNix.Common.Services;
using DrameNix.Common.RemoteControl;
using DrameNix.Contracts;
using C9StateMachine;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.ConnectionStrategy;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.Trades;
using QuabeVia.Components.Trades.RemoteControlStrategies;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using DrameNix.Common.Components.WebApplication;
using DrameNix.Common.DialPadState.Connections;
using QuabeVia.Components.Chime;
using QuabeVia.Components.Extension;
using QuabeVia.Components.RemoteControl.RemoteControlStrategies;
using System.Net.NetworkInformation;
using System.Net.Http;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using Newtonsoft.Json;
using DrameNix.Common.Components.Install;
using DrameNix.Common.DialPadState.Cti;
using DrameNix.Common.Components.UserFacingSettings.Preferences;
using C9Logging.Contracts;

namespace QuabeVia.Components.Cdt
{
    public partial class CdtManager : BindableBase, ICdtManager, ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>, IRegistrable
    {
        private readonly ILogService _logService;
        private readonly IGatewayService _gatewayService;
        private readonly INotificationService _notificationService;
        private int _registerCount;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ITaskFactory _taskFactory;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// Not readonly and not set in the constructor. Both response handlers dereference it
        /// without a null check, so it must be assigned before the first "CDT_" lock or conference
        /// message arrives.
        /// </summary>
        private Lazy<IButtonStore> _buttonStore;
        private bool _isRegistered;
        private readonly IDialPlanService _dialPlanService;
        private readonly ICdtInstantMessageService _cdtInstantMessageService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IPaginationFloatManager _paginationFloatManager;
        private readonly ICloudDialToneActivityRecordService _cloudDialToneActivityRecordService;
        private readonly IOutlookService _outlookService;
        private readonly IProtobufService _protobufService;
        private readonly IDndService _dndService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IConnectionStore _connectionStore;
        private readonly IWarningToneService _warningToneService;
        private readonly IRestCallService _restCallService;
        private readonly IUIClickModeService _uiClickModeService;
        bool _useCdtDivertIcon;
        private readonly ICdtUnsupervisedConferenceManager _unsupervisedConferenceManager;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly ISoundPlayer _soundPlayer;
        private CdtRegistrationStatus _registrationStatus;
        /// <summary>
        /// Read only in the successful line lock callback, to add the HsStart entry after the dial
        /// command has been sent.
        /// </summary>
        private Lazy<ICallHistoryService> _callHistoryService;
        private Lazy<IWaveFileExpirationManager> _waveFileExpirationManager;
        /// <summary>
        /// Resolved from the container on first use, so the remote controller manager is only built
        /// when a failed lock has to reject a CTI-initiated call.
        /// </summary>
        private readonly Lazy<IRemoteControllerManager> _remoteControllerManager;
        private readonly ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel> _cdtRemoteStatusUploader;

        public IEventAggregator EventAggregator { get; }
        public IAudioDeviceManager AudioDeviceManager { get; }
        public IDialogService DialogService { get; }

        public IContactsRepository ContactsRepository { get; }

        public IRingtoneService RingtoneService { get; }
        public IPrivacyService PrivacyService { get; }

        public IEnumerable<ICdtExtensionViewModel> OutboundExtensions { get; private set; }

        public ICdtExtensionService ExtensionService { get; }
        public IRecordingOnDemandService RecordingOnDemandService { get; }

        /// <summary>
        /// Every dependency is stored before the gateway events are subscribed, so a message raised
        /// right after subscription finds all services and both collections already set.
        /// </summary>
        public CdtManager(ILogService logService,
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
            IContainerProvider containerProvider,
            IDialPlanService dialPlanService,
            IDialogService dialogService,
            IRingtoneService ringtoneService,
            ICdtInstantMessageService cdtInstantMessageService,
            ICloudHubService cloudHubService,
            IPaginationFloatManager paginationFloatManager,
            ICloudDialToneActivityRecordService cloudDialToneActivityRecordService,
            IEventAggregator eventAggregator,
            IOutlookService outlookService,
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
            ICdtRemoteStatusUploader<CdtState, ICdtExtensionAppearanceModel> cdtRemoteStatusUploader
        )
        {
            _logService = logService;

            // Both collections start empty. Handlers that search Extensions for an appearance then
            // find no match and take their no-match branch until extensions are added.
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
            _containerProvider = containerProvider;
            _dialPlanService = dialPlanService;
            _cdtInstantMessageService = cdtInstantMessageService;
            _cloudHubService = cloudHubService;
            _paginationFloatManager = paginationFloatManager;
            _cloudDialToneActivityRecordService = cloudDialToneActivityRecordService;
            EventAggregator = eventAggregator;
            _outlookService = outlookService;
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

            // The factory runs on the first .Value access, not during construction, so resolving
            // this manager does not depend on the container's state at that point.
            _remoteControllerManager = new Lazy<IRemoteControllerManager>(() => _containerProvider.Resolve<IRemoteControllerManager>());

            RecordingOnDemandService = recordingOnDemandService;
            DialogService = dialogService;
            RingtoneService = ringtoneService;

            // The subscriptions go to the long-lived gateway service and are not removed here, so
            // the gateway keeps this instance reachable.
            _gatewayService.InstantMessage += GatewayServiceOnInstantMessage;
            _gatewayService.RecordingOnDemandUpdated += GatewayServiceOnRecordingOnDemandUpdated;

            // Assigned through the property rather than the field, so any logic attached to the
            // setter also runs for the initial state.
            RegistrationStatus = CdtRegistrationStatus.AllUnassigned;
        }



        /// <summary>
        /// Ref?.StartsWith yields a nullable bool, so a null Ref gives null, and "!= true" drops it
        /// together with any Ref lacking the "CDT_" prefix. The checks run in order and only the
        /// first matching kind is handled. A message that matches none of them is ignored.
        /// </summary>
        private void GatewayServiceOnInstantMessage(InstantMessage msg)
        {
            if (msg.Ref?.StartsWith("CDT_") != true) return;

            if (msg.IsAppearanceConfirmation()) ProcessLineAppearanceLockResponse(msg);
            else if (msg.IsSplitLegTwo()) ProcessSplitLegTwoResponse(msg);
            else if (msg.IsConferenceConfirmation()) ProcessCompleteConferenceResponse(msg);
            else if (msg.IsConferenceSfuConfirmation()) ProcessCompleteSfuConferenceResponseIm(msg);
            else if (msg.IsUnsupervisedConferenceConfirmation()) ProcessCompleteUnsupervisedConferenceResponseIm(msg);
            else if (msg.IsTransferConfirmation()) ProcessCompleteTransferResponse(msg);
            else if (msg.IsMuteRequest()) ProcessMuteResponse(msg);
            else if (msg.IsAutoDropRequest()) ProcessAutoDropResponse(msg);
        }

        /// <summary>
        /// Handles a gateway socket update for one channel. The appearance is found by comparing
        /// C9RefNum with SoName, ignoring case. With no matching appearance, or a null Extensions,
        /// the whole update is ignored.
        /// </summary>
        private void GatewayServiceOnRecordingOnDemandUpdated(object sender, SocketObject e)
        {
            var matched = Extensions?.SelectMany(x => x.Appearances)
                .FirstOrDefault(app => string.Equals(app.C9RefNum, e.SoName, StringComparison.InvariantCultureIgnoreCase));

            if (matched != null)
            {
                // Recording counts as on whenever a file name is present. For example, RecFilename
                // "" or null gives false, and any non-empty name gives true.
                matched.IsRecordingOn = !string.IsNullOrEmpty(e.RecFilename);

                // The raw file name, possibly empty, is passed on so the activity record can
                // register both the start and the stop of recording.
                _cloudDialToneActivityRecordService.RecordingOnDemandChanged(matched, e.RecFilename);

                // Only other people's live, unmuted sessions remain: conference, gateway and the
                // current user's sessions are excluded, then the rest are filtered to an active
                // channel with the microphone on. The warning tone is decided from these, the
                // separate gateway session and the recording flag just set.
                var nonSelfSessions = e.Sessions.ExcludeConference().ExcludeGateway().ExcludeUser(_userInfoCacheService.Value.UserName)
                        .Where(p => p.IsChannelActive() && p.IsMicOn()).ToList();
                var gatewaySession = e.Sessions.GatewaySession();
                matched.UpdateWarningToneSession(nonSelfSessions, gatewaySession, matched.IsRecordingOn);
            }
        }

        /// <summary>
        /// Only files whose name starts with "cDt-" are handled. The last dash-separated part is
        /// cut off to rebuild the recording prefix. For example, "cDt-A-B-3" splits into four
        /// parts, and joining the first three gives "cDt-A-B". The prefix is then matched against
        /// appearances on the same audio device.
        /// </summary>
        private void RotateAudioRecordingFileByDevice(object sender, WaveFileExpiredArgs args)
        {
            if (!args.FileName.StartsWith("cDt-")) return;

            var splitByMinus = args.FileName.Split(new[] { '-' });
            var matchedFile = string.Join("-", splitByMinus.Take(splitByMinus.Length - 1));

            // Appearances with no RecordingFile count as non-matching through the ?? false. The
            // first appearance on that device whose file starts with the prefix receives the
            // rotated file name.
            var matched = Extensions.SelectMany(e => e.Appearances)
                .FirstOrDefault(a => a.AudioDeviceType == args.AudioDeviceTarget
                                  && (a.RecordingFile?.StartsWith(matchedFile) ?? false));

            if (matched != null)
            {
                _cloudDialToneActivityRecordService.RotateRecordingFile(matched, args.FileName);
            }
        }

        /// <summary>
        /// Handles the server's reply to a line appearance lock. The appearance is looked up by
        /// VcName. A Failed status and a missing appearance are both treated as failures.
        /// </summary>
        private void ProcessLineAppearanceLockResponse(InstantMessage msg)
        {
            var matched = Extensions
                .SelectMany(e => e.Appearances)
                .FirstOrDefault(a => a.C9RefNum == msg.VcName);
            if (msg.Status == InstantMessageStatus.Failed || matched == null)
            {
                _logService.Warn("Cannot find appearance " + msg.StatusMsg);
                // The final argument is true only when the message Reason is exactly "Redial".
                _notificationService.ToastOrPublish("Call Failed: No Available Line Instance", NotificationLevel.Error, "Redial Failed", $"Button: {msg.Note}", true, false, false, null, msg.Reason == "Redial");
                // On failure a null appearance is passed with the no-state-change mode, so the
                // button store can only look up the pending request. The callback rejects a
                // CTI-originated call through the remote controller with InstanceUnavailable. It
                // also clears IsRequesting on the originating speed dial so the button stops
                // showing a pending request.
                _buttonStore.Value.OnConnectionStrategyInvoke(new CdtLaConnectionResponseRequest(msg.Ref, null, CloudDialToneInvokeMode.DialToneNoCallWithNoStateChanged, null, InvokeSource.ServerTransactionResponse)
                {
                    ExecuteResult = result =>
                    {
                        var requestDto = result.MatchedRequest?.CtiInitiateCallRequest;
                        if (requestDto != null)
                        {
                            var reject = RemoteControl.RemoteControlStrategies.CdtRemoteHandler.GetRejectMessage(requestDto, RejectionCode.InstanceUnavailable, "Call Failed: No Available Line Instance");
                            _remoteControllerManager.Value.SendReject(reject);
                        }
                        if(result.MatchedRequest?.SpeedDialInvokedFrom != null)
                        {
                            result.MatchedRequest.SpeedDialInvokedFrom.IsRequesting = false;
                        }
                    }
                });
                return;
            }

            //Note: To do a final sanity check before performing the action
            _buttonStore.Value.OnConnectionStrategyInvoke(new CdtLaConnectionResponseRequest(
                msg.Ref, matched, CloudDialToneInvokeMode.DialToneCalling, null, InvokeSource.ServerTransactionResponse)
            {
                ExecuteResult = responseResult =>
                {
                    var originalRequest = responseResult.MatchedRequest;
                    if (originalRequest != null)
                    {
                        var matchedAppearanceModel = responseResult.ToConnect?.Underlying as CdtExtensionAppearanceModel;

                        // If the appearance is no longer a CdtExtensionAppearanceModel or has left
                        // the idle state since the lock, for example because another call took it,
                        // nothing is dialed and no history is written.
                        if (matchedAppearanceModel != null && matchedAppearanceModel.State.IsIdle)
                        {
                            // The post-dial digits and the far-end number are copied onto the
                            // model before the dial command, so they are set when the gateway
                            // starts the call.
                            matchedAppearanceModel.PostDial = originalRequest.PostDial;
                            matchedAppearanceModel.PreConnectedFarendNumber = originalRequest.Number;

                            // A speed dial that started the call is bound to the device and
                            // appearance chosen for the connection, and the two are linked both
                            // ways.
                            if (originalRequest.SpeedDialInvokedFrom != null)
                            {
                                originalRequest.SpeedDialInvokedFrom.AudioDeviceType = responseResult.ToConnect.Device;
                                originalRequest.SpeedDialInvokedFrom.LineAppearanceModel = matchedAppearanceModel;
                                originalRequest.SpeedDialInvokedFrom.LineAppearanceModel.Link(originalRequest.SpeedDialInvokedFrom);
                            }

                            // The request's recording choice is applied only when recording on
                            // demand is enabled for this button and the request carries a value.
                            // The local flag and the gateway channel are set from that same value.
                            if (RecordingOnDemandService.RecordingOnDemandEnabledForButton(matchedAppearanceModel))
                            {
                                if (originalRequest.RecordingOnDemand.HasValue)
                                {
                                    matchedAppearanceModel.RecordingOnDemand = originalRequest.RecordingOnDemand.Value;
                                    matchedAppearanceModel.IsRecordingOn = matchedAppearanceModel.RecordingOnDemand;
                                    _gatewayService.EnableRecordingForChannel(matchedAppearanceModel.C9RefNum, originalRequest.RecordingOnDemand.Value);
                                }
                            }

                            if (originalRequest.BoxOnInfo != null)
                            {
                                matchedAppearanceModel.BoxOnInfo = originalRequest.BoxOnInfo;
                            }

                            // Privacy from the speed dial wins over the request's own value. Both
                            // box-on flags are true only when the request carries BoxOnInfo.
                            _gatewayService.CloudDialToneDial(matchedAppearanceModel.C9RefNum, originalRequest.Number,
                                true,
                                originalRequest.SpeedDialInvokedFrom?.Privacy ?? originalRequest.Privacy,
                                HoldTypeEnum.Normal, responseResult.ToConnect.Device, originalRequest.BoxOnInfo != null,
                                originalRequest.BoxOnInfo != null);

                            // The history entry takes its display name and extension number from
                            // the extension view model that owns the matched appearance, and the
                            // number as originally entered rather than the dialed one.
                            _callHistoryService.Value.UpdateCloudDialToneHistory(matchedAppearanceModel.C9RefNum, new[] { CdtTransitionAction.HsStart },
                                matched.ExtensionViewModel.DisplayName, originalRequest.OriginalNumber,
                                matched.ExtensionViewModel.ExtensionNumber, true, matchedAppearanceModel?.AppearanceInstanceLabel);
                        }
                    }
                }
            });

        }

        /// <summary>
        /// Handles the server's reply to adding a second leg to a conference. Failure is detected
        /// only by an exact "failed" match on Result.
        /// </summary>
        private void ProcessCompleteConferenceResponse(InstantMessage msg)
        {
            if (msg.Result == "failed")
            {
                _logService.Warn("Conference response failed " + msg.Result + " - " + msg.Reason);

                _notificationService.Publish(
                    $"Failed to start conference. Reason: {msg.Reason}");

                // On failure the request goes through in TransferSplitLegTwo mode so the button
                // store can settle the pending conference request.
                _buttonStore.Value.OnConnectionStrategyInvoke(new CdtConfTransferResponseRequest(
                    msg.Ref, msg.Base, msg.Target,
                    CloudDialToneInvokeMode.TransferSplitLegTwo, InvokeSource.ServerTransactionResponse)
                {
                    ExecuteResult = ( responseResult =>
                    {
                        // A valid result carries the original request, so the two legs are
                        // unlinked through it: leg two is removed from leg one's list and its
                        // back-reference is cleared.
                        if (responseResult.RequestValid)
                        {
                            responseResult.OriginalRequest.LegOneModel.ConferenceLegTwos.Remove(responseResult.OriginalRequest.LegTwoModel);
                            responseResult.OriginalRequest.LegTwoModel.ConferenceLegOne = null;
                        }
                        else
                        {
                            _notificationService.Publish(responseResult.FailureReason);
                            // Reset in case if nothing was removed
                            // Hard reset in case if both legs remain in multiple lists
                            var matchedLeg1 = Extensions.SelectMany(e => e.Appearances).FirstOrDefault(l => l.C9RefNum == msg.Base);
                            // When the result is invalid, the legs are found again by the Base and
                            // Target references from the message. The unlink happens only if both
                            // are found.
                            var matchedLeg2 = Extensions.SelectMany(e => e.Appearances).FirstOrDefault(l => l.C9RefNum == msg.Target);
                            if (matchedLeg1 != null && matchedLeg2 != null)
                            {
                                matchedLeg1.ConferenceLegTwos.Remove(matchedLeg2);
                                matchedLeg2.ConferenceLegOne = null;
                            }
                        }
                    })
                });

                return;
            }

            // On success the button store checks the pending request again in calling mode before
            // any gateway command is sent.
            _buttonStore.Value.OnConnectionStrategyInvoke(new CdtConfTransferResponseRequest(
                msg.Ref, msg.Base, msg.Target,
                CloudDialToneInvokeMode.DialToneCalling, InvokeSource.ServerTransactionResponse)
            {
                ExecuteResult = (responseResult =>
                {
                    if (responseResult.RequestValid)
                    {
                        var originalRequest = responseResult.OriginalRequest;

                        var toConnect = responseResult.ToConnect;

                        // When the store asks for it, an AddConfLeg activity record is written for
                        // leg one, with the conference users taken from leg one's last received
                        // socket object.
                        if (responseResult.ShouldGenerateARForAddLeg)
                        {
                            _cloudDialToneActivityRecordService.UpdateCloudDialToneActivityRecord(
                                (CdtExtensionAppearanceModel)originalRequest.LegOneModel,
                                new CrAction(Cr.Event, CrEvent.AddConfLeg, CrUcid.None),
                                originalRequest.LegOneModel.LastReceivedSo.GetConfUsers(_userInfoCacheService.Value.UserName),
                                originalRequest.LegOneModel.LastReceivedSo.DeviceFailureFlag);
                        }

                        // Leg two is moved to the connection's audio device before the legs are
                        // dialed, when the store reports it is on another device.
                        if (responseResult.Leg2ToSwitchDevice != null)
                        {
                            _gatewayService.SwitchDevice(responseResult.Leg2ToSwitchDevice.Id, toConnect.Device);
                        }

                        // Leg two is muted and its volume set to zero before the dial commands.
                        _gatewayService.MuteChannel(originalRequest.LegTwoModel.C9RefNum, true);
                        _gatewayService.DirectSetChannelVolume(originalRequest.LegTwoModel.C9RefNum, 0);

                        // Leg two's privacy is toggled only when it differs from leg one's, so
                        // both legs end up with leg one's privacy.
                        if (originalRequest.LegTwoModel.Privacy != originalRequest.LegOneModel.Privacy)
                        {
                            originalRequest.LegTwoModel.TogglePrivacyGateway();
                        }

                        // Calling Leg 1 first to handle conf audio deviceType on the server end properly
                        _gatewayService.CloudDialToneDial(originalRequest.LegOneModel.C9RefNum, string.Empty, true, originalRequest.LegOneModel.Privacy, HoldTypeEnum.Normal, toConnect.Device);
                        // Leg two is skipped unless ShouldResumeLeg2 is set. For example, children
                        // A and B, where B is leg two, with ShouldResumeLeg2 false: only A is
                        // dialed. Each child uses leg one's privacy and the connection's device.
                        foreach (var child in toConnect.Children.Where(c => c.Id != originalRequest.LegTwoModel.C9RefNum || responseResult.ShouldResumeLeg2))
                        {
                            _gatewayService.CloudDialToneDial(child.Id, string.Empty, true, originalRequest.LegOneModel.Privacy, HoldTypeEnum.Normal, toConnect.Device, true);
                        }
                    }
                    else
                    {
                        // An invalid result on the success path is handled like the failure
                        // branch: the reason is published and the two legs are unlinked by their
                        // message references.
                        _notificationService.Publish(responseResult.FailureReason);
                        // Reset in case if nothing was removed
                        // Hard reset in case if both legs remain in multiple lists
                        var matchedLeg1 = Extensions.SelectMany(e => e.Appearances).FirstOrDefault(l => l.C9RefNum == msg.Base);
                        var matchedLeg2 = Extensions.SelectMany(e => e.Appearances).FirstOrDefault(l => l.C9RefNum == msg.Target);
                        if (matchedLeg1 != null && matchedLeg2 != null)
                        {
                            matchedLeg1.ConferenceLegTwos.Remove(matchedLeg2);
                            matchedLeg2.ConferenceLegOne = null;
                        }
                    }
                })
            });

        }
    }
}
