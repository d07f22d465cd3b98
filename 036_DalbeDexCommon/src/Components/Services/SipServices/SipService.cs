/*
 * Exposes SIP call control over a standard processor and an optional CiscoProcessor, both read
 * from the processor manager on every use, and re-raises their notifications as this class's own
 * events. Most methods that put a call on an audio device send a C2CConnectionRequest through the
 * button store's connection strategy. When the store runs the request's ExecuteResult callback,
 * the callback writes the chosen device onto the call model and passes it to a processor. Setup
 * must run before any processor events arrive here, and TearDown reverses it. Release batches from
 * the button store become ReleaseActiveCall or OnAutoHold events posted to the dispatcher, and
 * privacy and entrance-tone state live in the private fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using DalbeDex.Common.Components.CallManager;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Pbx;
using DrameNix.Common.Pbx.Models;
using DrameNix.Contracts;
using MineTra.Contracts;
using C9Logging.Contracts;

namespace DalbeDex.Common.Components.Services.SipServices
{
    public class SipService : ISipService, IDisposable
    {
        /// <summary>
        /// PlayEntranceTone picks between these two tone files: a refer count of 2 plays the exit
        /// tone, and any other count plays the entrance tone.
        /// </summary>
        private const string EntranceToneFileName = "barge_enter_tone.wav";
        private const string ExitToneFileName = "barge_exit_tone.wav";
        /// <summary>
        /// Used as the tone volume when the user preference cache, its General section or the
        /// entrance tone volume is null.
        /// </summary>
        private const int DefaultEntranceVolume = 100;
        private readonly ILogService _logService;
        private readonly IButtonStore _buttonStore;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IWaveFileExpirationManager _waveFileExpirationManager;
        private readonly IProcessorManager _processorManager;
        private readonly ISipConfigSettings _sipConfigSettings;
        private readonly ITaskFactory _taskFactory;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IWarningToneService _warningToneService;
        /// <summary>
        /// Holds the pending delayed tone playback. While it is not complete, OnEntranceToneRefer
        /// ignores new refers, so at most one tone is waiting at a time.
        /// </summary>
        private Task _entranceToneTask;
        /// <summary>
        /// Replaced for every scheduled tone. PlayEntranceTone checks it at run time and returns
        /// without playing if it was cancelled.
        /// </summary>
        private CancellationTokenSource _entranceToneTaskCts;
        /// <summary>
        /// Set by RegisterExtension. For the OnSip provider it is copied onto every incoming call,
        /// and it stays null until an extension has been registered.
        /// </summary>
        private string _primaryExtension;
        /// <summary>
        /// True once the default privacy has been captured from the first SetPrivacy or
        /// PrivacyRefer. RegisterExtension, ResetDefaultPrivacyFlag and TearDown clear it so the
        /// next call captures it again.
        /// </summary>
        private bool _privacyDefaultSet;
        /// <summary>
        /// The current privacy state, which GetPrivacy returns when called with false.
        /// </summary>
        private bool _privacyOn;
        /// <summary>
        /// The privacy captured as the default, which GetPrivacy returns when called with true.
        /// </summary>
        private bool _defaultPrivacy;

        /// <summary>
        /// Only stores the dependencies and subscribes to the button store's release notifications.
        /// Processor events are hooked later by Setup, and TearDown does not remove this release
        /// subscription.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public SipService(ILogService logService,
                          IProcessorManager processorManager,
                          ISipConfigSettings sipConfigSettings,
                          IUserPreferenceCacheService userPreferenceCacheService,
                          IWarningToneService warningToneService,
                          ITaskFactory taskFactory,
                          IButtonStore buttonStore,
                          IDispatcherProvider dispatcherProvider,
                          IWaveFileExpirationManager waveFileExpirationManager)
        {
            _logService = logService;
            _processorManager = processorManager;
            _sipConfigSettings = sipConfigSettings;
            _userPreferenceCacheService = userPreferenceCacheService;
            _warningToneService = warningToneService;
            _buttonStore = buttonStore;
            _dispatcherProvider = dispatcherProvider;
            _waveFileExpirationManager = waveFileExpirationManager;
            _taskFactory = taskFactory;
            _buttonStore.OnReleaseCall += ButtonStoreOnReleaseCall;
        }

        /// <summary>
        /// Returns the button store's answer. The incoming call is answered on the call's line,
        /// using the device the store picked, only when ExecuteResult runs.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool AcceptIncomingCall(CallModel callModel, InvokeSource invokeSource, AudioDeviceTarget? deviceTarget = null)
        {
            return _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.C2C, deviceTarget, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        callModel.DeviceTarget = result.Device;
                        _processorManager.StandardProcessor.AcceptIncomingCall(callModel.CallExtension.Line, result.Device);
                    }
                });
        }

        /// <summary>
        /// The lambda captures connId, so the method returns 0 unless the store runs ExecuteResult
        /// before OnConnectionStrategyInvoke returns and a CiscoProcessor exists.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int AcceptSharedLine(CallModel callModel, string connectTo, string localTag, string remoteTag, InvokeSource invokeSource)
        {
            int connId = 0;
            _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.C2C, invokeSource: invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        callModel.DeviceTarget = result.Device;
                        if (_processorManager.CiscoProcessor is not null)
                        {
                            connId = _processorManager.CiscoProcessor.AcceptSharedLine(callModel.CallExtension.Number, connectTo, callModel.CallId,
                                                                                      localTag, remoteTag, callModel.CallExtension.DisplayName, result.Device);
                        }
                    }
                });

            return connId;
        }

        /// <summary>
        /// Hands both line ids straight to the standard processor. The button store is not told
        /// about the transfer.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void AttendTransferCall(int fromLine, int toLine)
        {
            _processorManager.StandardProcessor.AttendTransferCall(fromLine, toLine);
        }

        /// <summary>
        /// A shared-line-generated call skips the button store and asks the audio device manager
        /// for the C2C target directly. It returns true even when that target is Disabled or there
        /// is no CiscoProcessor, in which case nothing is barged.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool BargeLine(CallModel callModel, string connectTo, string localTag, string remoteTag, IAudioDeviceManager audioDeviceManager, InvokeSource invokeSource)
        {
            if (callModel.IsSharedLineGenerated)
            {
                AudioDeviceTarget target = audioDeviceManager.GetTargetDevice(CallType.C2C);
                if (target != AudioDeviceTarget.Disabled && _processorManager.CiscoProcessor is not null)
                {
                    callModel.DeviceTarget = target;
                    callModel.ConnectionId = _processorManager.CiscoProcessor.BargeLine(callModel.CallExtension.Number, connectTo, callModel.CallId, localTag,
                                                                                        remoteTag, callModel.CallExtension.DisplayName, target);
                }

                return true;
            }

            // Any other call goes through the button store with the same barge inside
            // ExecuteResult, and the method returns the store's result.
            return _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(new C2CConnectionRequest(callModel, PbxInvokeMode.C2C, invokeSource: invokeSource)
            {
                ExecuteResult = result =>
                {
                    callModel.DeviceTarget = result.Device;
                    if (_processorManager.CiscoProcessor is not null)
                    {
                        callModel.ConnectionId =
                            _processorManager.CiscoProcessor.BargeLine(callModel.CallExtension.Number, connectTo, callModel.CallId, localTag,
                                                                       remoteTag, callModel.CallExtension.DisplayName, result.Device);
                    }
                }
            });
        }

        /// <summary>
        /// Registers a C2C connection on the call's current device with Backend as the source. The
        /// request has no ExecuteResult, so no processor call follows.
        /// </summary>
        public void CreateButtonStoreConnection(CallModel callModel)
        {
            _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.C2C, callModel.DeviceTarget, InvokeSource.Backend, false));
        }

        /// <summary>
        /// Passes the line and the target number to the standard processor without telling the
        /// button store.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void BlindTransferCall(int fromLine, string toNumber)
        {
            _processorManager.StandardProcessor.BlindTransferCall(fromLine, toNumber);
        }

        /// <summary>
        /// Runs for every release batch from the button store. It never touches a processor; it
        /// only decides which event each released PbxConnection raises, and it posts that event to
        /// the dispatcher.
        /// </summary>
        private void ButtonStoreOnReleaseCall(DrameNix.Common.DialPadState.CallConnections.IConnectionResult result, bool globalRelease = false, bool isShutdown = false)
        {
            foreach (PbxConnection callToRelease in result.ToRelease.OfType<PbxConnection>())
            {
                // Skips a connection whose mode is C2CToHoldConference or C2CToHoldTransfer when
                // the same batch also holds a C2C connection on its device. For example, in a
                // batch of {C2CToHoldConference on Speaker1, C2C on Speaker1}, only the C2C entry
                // raises an event.
                if ((callToRelease.InvokeMode != PbxInvokeMode.C2CToHoldConference && callToRelease.InvokeMode != PbxInvokeMode.C2CToHoldTransfer) || !result.ToRelease.Any(c =>
                {
                    return c is PbxConnection
                           {
                               InvokeMode: PbxInvokeMode.C2C
                           } pbxConnection &&
                           pbxConnection.Device == callToRelease.Device;
                }))
                {
                    // A Released-mode connection on the same device in the batch raises
                    // ReleaseActiveCall here, and the auto-hold decision below is then skipped.
                    if (result.ToRelease.Any(c =>
                    {
                        // A connection that is itself in Released mode matches this test on its
                        // own, so it always raises ReleaseActiveCall.
                        return c is PbxConnection { InvokeMode: PbxInvokeMode.Released } pbxConnection &&
                               pbxConnection.Device == callToRelease.Device;
                    }))
                    {
                        // BeginInvoke queues the handler on the dispatcher thread and returns at
                        // once, so subscribers run after this loop has finished.
                        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ReleaseActiveCall?.Invoke(callToRelease.Device, result.ReleaseReason);
                        }));
                    }

                    else if (!(!globalRelease && (_userPreferenceCacheService?.Pbx?.AutoHold ?? false)))
                    {
                        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ReleaseActiveCall?.Invoke(callToRelease.Device, result.ReleaseReason);
                        }));
                    }
                    else
                    {
                        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            OnAutoHold?.Invoke(callToRelease.Device, result.ReleaseReason);
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when there is no CiscoProcessor.
        /// </summary>
        public void ConferenceCall(int lineId, int connectionId)
        {
            _processorManager.CiscoProcessor?.ConferenceCall(lineId, connectionId);
        }

        /// <summary>
        /// The connection id that the standard processor returns for the new line is stored on the
        /// call model, which later calls such as ToggleCall and ResumeCall pass back.
        /// </summary>
        public bool ConnectToLine(CallModel callModel, string fromExtension, string toExtension, AudioDeviceTarget deviceTarget, InvokeSource invokeSource)
        {
            return _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.C2C, deviceTarget, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        callModel.DeviceTarget = result.Device;
                        callModel.ConnectionId = _processorManager.StandardProcessor.ConnectToLine(fromExtension, toExtension,
                                                                                                  callModel.CallExtension.DisplayName, result.Device);
                    }
                });
        }

        /// <summary>
        /// Like ConnectToLine, but the connect goes to the CiscoProcessor and also carries the call
        /// id and both dialog tags.
        /// </summary>
        public bool ConnectToCiscoLine(string fromExtension, string toExtension, string displayName, CallModel callModel, string localTag, string remoteTag, AudioDeviceTarget deviceTarget, InvokeSource invokeSource)
        {
            return _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.C2C, deviceTarget, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        callModel.DeviceTarget = result.Device;
                        callModel.ConnectionId = _processorManager.CiscoProcessor.ConnectToLine(fromExtension, toExtension,
                                                                                                displayName, callModel.CallId, localTag, remoteTag, result.Device);
                    }
                });
        }

        /// <summary>
        /// TearDown dereferences the standard processor, so it is skipped when there is none.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void Dispose()
        {
            if (_processorManager.StandardProcessor is null)
            {
                return;
            }

            TearDown();
        }

        [HandleProcessCorruptedStateExceptions]
        public int DivertExtension(string fromExtension, string toExtension)
        {
            return _processorManager.StandardProcessor.DivertExtension(fromExtension, toExtension);
        }

        /// <summary>
        /// Passing true returns the captured default privacy, and passing false returns the current
        /// state.
        /// </summary>
        public bool GetPrivacy(bool defaultValue = false) => !defaultValue ? _privacyOn : _defaultPrivacy;

        /// <summary>
        /// Reads the connection statistics string from the standard processor's AtpInstance.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public string GetStats(int connectionId)
        {
            return _processorManager
                  .StandardProcessor
                  .AtpInstance
                 .GetConnectionStat(connectionId);
        }

        /// <summary>
        /// The default reason is ErrorOnC2CRequest, so a call with no reason given writes no KPI
        /// entry. Only reasons other than None and ErrorOnC2CRequest are logged.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void HangUpCall(int line,
                               ICallModel callModel,
                               int conn,
                               InvokeSource invokeSource,
                               ReleaseReason reason = ReleaseReason.ErrorOnC2CRequest)
        {
            switch (reason)
            {
                case ReleaseReason.None:
                case ReleaseReason.ErrorOnC2CRequest:
                    break;
                default:
                    _logService.Kpi($"C2C Call released: {reason}");
                    break;
            }

            // The processor hangs up first. The button store then gets a HangUp request for the
            // same call, and its result is thrown away.
            _processorManager.StandardProcessor.HangUpCall(line, conn);
            _ = _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.HangUp, invokeSource: invokeSource));
        }

        /// <summary>
        /// The processor holds the line first, and then the button store records the call as
        /// C2CToHold.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void HoldCall(int line, ICallModel callModel, InvokeSource invokeSource)
        {
            _processorManager.StandardProcessor.HoldCall(line);
            _ = _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.C2CToHold, invokeSource: invokeSource));
        }

        /// <summary>
        /// Keeps the call's current device on the request. C2CToHoldConference is one of the two
        /// modes that ButtonStoreOnReleaseCall skips when a C2C connection shares the device.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void HoldConference(int line, ICallModel callModel, bool fromCloudHub, InvokeSource invokeSource)
        {
            _processorManager.StandardProcessor.HoldConference(line);
            _ = _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.C2CToHoldConference, callModel.DeviceTarget, invokeSource,
                                         fromCloudHub));
        }

        /// <summary>
        /// Hold or retrieve for the extension is left entirely to the standard processor.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void HoldRetrieveCurrentCall(string extension)
        {
            _processorManager.StandardProcessor.HoldRetrieveCurrentCall(extension);
        }

        /// <summary>
        /// Same order as HoldConference, but records the mode as C2CToHoldTransfer.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void HoldTransfer(int line, ICallModel callModel, InvokeSource invokeSource, bool fromCloudHub)
        {
            _processorManager.StandardProcessor.HoldTransfer(line);
            _ = _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.C2CToHoldTransfer, callModel.DeviceTarget,
                                         invokeSource, fromCloudHub));
        }

        /// <summary>
        /// Only moves the button store entry to C2CToHold with Backend as the source. No processor
        /// is called.
        /// </summary>
        public void TransferConferenceHoldToHold(ICallModel callModel)
        {
            _ = _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.C2CToHold, invokeSource: InvokeSource.Backend));
        }

        /// <summary>
        /// Clears only the default. The current state in _privacyOn is kept, and the next
        /// SetPrivacy or PrivacyRefer captures a new default.
        /// </summary>
        public void ResetDefaultPrivacyFlag()
        {
            _defaultPrivacy = false;
            _privacyDefaultSet = false;
        }

        /// <summary>
        /// Needs a CiscoProcessor. Unlike ConferenceCall, there is no null-conditional here.
        /// </summary>
        public void NotifyCiscoTransferDone(string extension, string callId, string localTag)
        {
            _processorManager.CiscoProcessor.NotifyTransferDone(extension, callId, localTag);
        }

        public void NotifyCiscoTransferTrying(string extension, string newCallId, string newLocalTag, string primaryCallId, string primaryLocalTag,
                                              string primaryRemoteTag)
        {
            _processorManager.CiscoProcessor.NotifyTransferTrying(extension, newCallId, newLocalTag, primaryCallId, primaryLocalTag, primaryRemoteTag);
        }

        /// <summary>
        /// Forwards the call id, remote tag and to-tag in the same order the processor sent them.
        /// </summary>
        private void OnCallCleared(string callId, string remoteTag, string toTag)
        {
            CallCleared?.Invoke(callId, remoteTag, toTag);
        }

        /// <summary>
        /// An errored call is released to the button store in Released mode on its device. A
        /// Released connection in a release batch makes ButtonStoreOnReleaseCall raise
        /// ReleaseActiveCall. Any other call is hung up.
        /// </summary>
        public void ReleaseOnCallCleared(ICallModel callModel, bool isErrored = false)
        {
            if (isErrored)
            {
                _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(
                    new C2CConnectionRequest(callModel, PbxInvokeMode.Released, callModel.DeviceTarget, InvokeSource.Backend));
            }
            else
            {
                _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(
                    new C2CConnectionRequest(callModel, PbxInvokeMode.HangUp, invokeSource: InvokeSource.Backend));
            }
        }

        private void OnCallCompletedElsewhere(SipCallInfo sipCallInfo)
        {
            CallCompletedElsewhere?.Invoke(sipCallInfo);
        }

        private void OnCallHeld(SipCallInfo sipCallInfo)
        {
            CallHeld?.Invoke(sipCallInfo);
        }

        private void OnCallEstablished(SipCallInfo sipCallInfo)
        {
            CallEstablished?.Invoke(sipCallInfo);
        }

        private void OnCfwdExtensionLineUpdate(string extension, string address, string linenum)
        {
            CfwdExtensionLineUpdate?.Invoke(extension, address, linenum);
        }

        /// <summary>
        /// Works as a debounce: while a scheduled tone is still pending, later refers are dropped
        /// together with their counts. For example, a refer with count 1 at t=0 and one with count
        /// 2 at t=1 s give only the entrance tone about two seconds after t=0.
        /// </summary>
        private void OnEntranceToneRefer(int count)
        {
            if (_entranceToneTask is not null &&
                (!_entranceToneTask.IsCompleted))
            {
                return;
            }

            // Cancelling the previous source is harmless here, because its task has already
            // completed at this point.
            _entranceToneTaskCts?.Cancel();

            _entranceToneTaskCts = new CancellationTokenSource();
            // The continuation reads _entranceToneTaskCts when it runs, not the token captured
            // here.
            _entranceToneTask = _taskFactory.DelayAndContinue(TimeSpan.FromSeconds(2), _entranceToneTaskCts.Token, _ => PlayEntranceTone(count));
        }

        private void OnExtensionRegistered(string extension)
        {
            ExtensionRegistered?.Invoke(extension);
        }

        private void OnExtensionRegistrationFailed(string extension)
        {
            ExtensionRegistrationFailed?.Invoke(extension);
        }

        private void OnExtensionUnRegistered(string extension)
        {
            ExtensionUnRegistration?.Invoke(extension);
        }

        private void OnFailedDivert(int status, string msg)
        {
            FailedDivert?.Invoke(status, msg);
        }

        private void OnFailedRefer()
        {
            FailedRefer?.Invoke();
        }

        /// <summary>
        /// For the OnSip provider, the callee extension is overwritten with the registered primary
        /// extension before subscribers see the call.
        /// </summary>
        private void OnIncomingCall(SipCallInfo incoming)
        {
            if (_sipConfigSettings.PbxProvider == PbxProviders.OnSip)
            {
                incoming.ToExtension = _primaryExtension;
            }

            IncomingCall?.Invoke(incoming);
        }

        /// <summary>
        /// Every handler is attached with +=, so calling Setup twice without TearDown raises each
        /// event twice. The Cisco events are hooked only if a CiscoProcessor exists at the time of
        /// the call.
        /// </summary>
        public void Setup()
        {
            _processorManager.StandardProcessor.ExtensionRegistered += OnExtensionRegistered;
            _processorManager.StandardProcessor.ExtensionRegistrationFailed += OnExtensionRegistrationFailed;
            _processorManager.StandardProcessor.ExtensionUnRegistered += OnExtensionUnRegistered;
            _processorManager.StandardProcessor.IncomingCall += OnIncomingCall;
            _processorManager.StandardProcessor.OutgoingTrying += OnOutgoingTrying;
            _processorManager.StandardProcessor.CallEstablished += OnCallEstablished;
            _processorManager.StandardProcessor.OutgoingFailed += OnOutgoingFailed;
            _processorManager.StandardProcessor.CallCleared += OnCallCleared;
            _processorManager.StandardProcessor.TransferFailed += OnTransferFailed;
            _processorManager.StandardProcessor.OnCallHeld += OnCallHeld;
            if (_processorManager.CiscoProcessor is not null)
            {
                _processorManager.CiscoProcessor.MessageWaiting += OnMessageWaiting;
                _processorManager.CiscoProcessor.MessageWaitingLineNo += OnMessageWaitingLineNo;
                _processorManager.CiscoProcessor.CfwdExtensionLineUpdate += OnCfwdExtensionLineUpdate;
                _processorManager.CiscoProcessor.SharedLineActive += OnSharedLineActive;
                _processorManager.CiscoProcessor.SharedLineHeld += OnSharedLineHeld;
                _processorManager.CiscoProcessor.SharedLineEnded += OnSharedLineEnded;
                _processorManager.CiscoProcessor.CallCompletedElsewhere += OnCallCompletedElsewhere;
                _processorManager.CiscoProcessor.ProcessUpdateMessage += OnProcessUpdateMessage;
                _processorManager.CiscoProcessor.FailedRefer += OnFailedRefer;
                _processorManager.CiscoProcessor.FailedDivert += OnFailedDivert;
                _processorManager.CiscoProcessor.PrivacyRefer += OnPrivacyRefer;
                _processorManager.CiscoProcessor.EntranceToneRefer += OnEntranceToneRefer;
                _processorManager.CiscoProcessor.HoldRetrieveRefer += OnHoldRetrieveRefer;
            }
        }

        private void OnHoldRetrieveRefer(string callid, string msg)
        {
            HoldRetrieveRefer?.Invoke(callid, msg);
        }

        /// <summary>
        /// Clears all privacy state and unhooks the same handlers that Setup added. It leaves the
        /// button store subscription and any pending entrance tone task in place.
        /// </summary>
        public void TearDown()
        {
            _privacyOn = false;
            _defaultPrivacy = false;
            _privacyDefaultSet = false;
            _processorManager.StandardProcessor.ExtensionRegistered -= OnExtensionRegistered;
            _processorManager.StandardProcessor.ExtensionRegistrationFailed -= OnExtensionRegistrationFailed;
            _processorManager.StandardProcessor.ExtensionUnRegistered -= OnExtensionUnRegistered;
            _processorManager.StandardProcessor.IncomingCall -= OnIncomingCall;
            _processorManager.StandardProcessor.OutgoingTrying -= OnOutgoingTrying;
            _processorManager.StandardProcessor.CallEstablished -= OnCallEstablished;
            _processorManager.StandardProcessor.OutgoingFailed -= OnOutgoingFailed;
            _processorManager.StandardProcessor.CallCleared -= OnCallCleared;
            _processorManager.StandardProcessor.TransferFailed -= OnTransferFailed;
            _processorManager.StandardProcessor.OnCallHeld -= OnCallHeld;
            if (_processorManager.CiscoProcessor is not null)
            {
                _processorManager.CiscoProcessor.MessageWaiting -= OnMessageWaiting;
                _processorManager.CiscoProcessor.MessageWaitingLineNo -= OnMessageWaitingLineNo;
                _processorManager.CiscoProcessor.CfwdExtensionLineUpdate -= OnCfwdExtensionLineUpdate;
                _processorManager.CiscoProcessor.SharedLineActive -= OnSharedLineActive;
                _processorManager.CiscoProcessor.SharedLineHeld -= OnSharedLineHeld;
                _processorManager.CiscoProcessor.SharedLineEnded -= OnSharedLineEnded;
                _processorManager.CiscoProcessor.CallCompletedElsewhere -= OnCallCompletedElsewhere;
                _processorManager.CiscoProcessor.ProcessUpdateMessage -= OnProcessUpdateMessage;
                _processorManager.CiscoProcessor.FailedRefer -= OnFailedRefer;
                _processorManager.CiscoProcessor.FailedDivert -= OnFailedDivert;
                _processorManager.CiscoProcessor.PrivacyRefer -= OnPrivacyRefer;
                _processorManager.CiscoProcessor.EntranceToneRefer -= OnEntranceToneRefer;
                _processorManager.CiscoProcessor.HoldRetrieveRefer -= OnHoldRetrieveRefer;
            }
        }

        /// <summary>
        /// Uses the button store's device choice to move a live call to a new device.
        /// </summary>
        public bool ToggleCall(CallModel callModel, AudioDeviceTarget target, InvokeSource invokeSource)
        {
            return _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(new C2CConnectionRequest(callModel,
                                                                                                             PbxInvokeMode.C2C, target, invokeSource)
            {
                ExecuteResult = result =>
                {
                    // The device in use before the switch is kept so the processor knows which
                    // device to move the audio from.
                    AudioDeviceTarget origTarget = callModel.DeviceTarget;
                    callModel.DeviceTarget = result.Device;
                    _processorManager.StandardProcessor.ToggleDevice(callModel.CallExtension.Line, callModel.ConnectionId,
                                                                     origTarget, result.Device);
                    // Mute is applied again on the new device so the call keeps its mute state
                    // after moving.
                    _processorManager.StandardProcessor.SetMute(callModel.IsMuted, result.Device);
                }
            });
        }

        /// <summary>
        /// Resumes a two-call conference on the first call's line.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool ResumeConferenceN(CallModel callModel1, CallModel callModel2, AudioDeviceTarget deviceTarget, InvokeSource invokeSource)
        {
            // Uses only the first extended SIP instance of each call. A call with no instances
            // passes null tags through the null-conditional reads.
            ExtendedSipInstance instance1 = callModel1.ExtendedSipInstances.FirstOrDefault();
            ExtendedSipInstance instance2 = callModel2.ExtendedSipInstances.FirstOrDefault();
            return _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel1, PbxInvokeMode.C2C, deviceTarget, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        callModel1.DeviceTarget = result.Device;
                        _processorManager.CiscoProcessor.ResumeConferenceN(callModel1.CallExtension.Line, callModel1.UniqueCallIdentifier, instance1?.LocalTag,
                                                                          instance1?.RemoteTag, callModel2.UniqueCallIdentifier, instance2?.LocalTag, instance2?.RemoteTag);
                    }
                });
        }

        /// <summary>
        /// Forwards both dialogs' call ids and tags to the CiscoProcessor without telling the
        /// button store.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void CancelConferenceN(int line, string callId1, string localTag1, string remoteTag1, string callId2, string localTag2, string remoteTag2)
        {
            _processorManager.CiscoProcessor.CancelConferenceN(line, callId1, localTag1, remoteTag1, callId2, localTag2, remoteTag2);
        }

        /// <summary>
        /// Same shape as CancelConferenceN, but cancels a transfer.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void CancelTransfer(int line, string callId1, string localTag1, string remoteTag1, string callId2, string localTag2, string remoteTag2)
        {
            _processorManager.CiscoProcessor.CancelTransfer(line, callId1, localTag1, remoteTag1, callId2, localTag2, remoteTag2);
        }

        /// <summary>
        /// The first argument is the extension, while OnMessageWaitingLineNo passes a line number
        /// in the same position.
        /// </summary>
        private void OnMessageWaiting(string extension, bool messageWaiting, int newMessages)
        {
            MessageWaiting?.Invoke(extension, messageWaiting, newMessages);
        }

        private void OnMessageWaitingLineNo(string lineNo, bool messageWaiting, int newMessages)
        {
            MessageWaitingLineNo?.Invoke(lineNo, messageWaiting, newMessages);
        }

        private void OnOutgoingFailed(string callId, int status)
        {
            OutgoingFailed?.Invoke(callId, status);
        }

        private void OnOutgoingTrying(SipCallInfo establishedInfo)
        {
            OutgoingTrying?.Invoke(establishedInfo);
        }

        private void OnProcessUpdateMessage(SipCallUpdateInfo info)
        {
            ProcessUpdateMessage?.Invoke(info);
        }

        private void OnSharedLineActive(SipCallNotifyInfo sipCallNotifySipInfo)
        {
            SharedLineActive?.Invoke(sipCallNotifySipInfo);
        }

        private void OnSharedLineEnded(SipCallNotifyInfo sipCallNotifySipInfo, SipCallNotifyInfo replacesWithInfo)
        {
            SharedLineEnded?.Invoke(sipCallNotifySipInfo, replacesWithInfo);
        }

        private void OnSharedLineHeld(SipCallNotifyInfo sipCallNotifySipInfo)
        {
            SharedLineHeld?.Invoke(sipCallNotifySipInfo);
        }

        private void OnTransferFailed(SipCallInfo establishedInfo)
        {
            TransferFailed?.Invoke(establishedInfo);
        }

        /// <summary>
        /// Runs as the delayed continuation scheduled by OnEntranceToneRefer.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void PlayEntranceTone(int count)
        {
            // Stops if the current source was cancelled while this tone was waiting.
            if (_entranceToneTaskCts?.IsCancellationRequested ?? false)
            {
                return;
            }

            // Integer arithmetic gives (preference + 70) / 4: a preference of 50 gives 30, 100
            // gives 42, and 0 gives 17. If any link in the chain is null, the result is 100.
            int vol = ((_userPreferenceCacheService?.General?.EntranceToneVolume + 70) / 4) ?? DefaultEntranceVolume;
            string fileName = count == 2 ? ExitToneFileName : EntranceToneFileName;
            int? result =
                _processorManager.StandardProcessor?.AtpInstance?.BeepFile(fileName,
                                                                          vol,
                                                                          BeepFileDirection.FromClientToMediaServer);
            // A result of 0 is logged as a failure. A null result, meaning there is no processor
            // or AtpInstance, is not logged.
            if (result != null && result is 0)
            {
                _logService.Error($"Unable to play tone entrance file={fileName}");
            }
        }

        /// <summary>
        /// Passes the call id and both local tags to the CiscoProcessor.
        /// </summary>
        public void ReferTransfer(string callId, string newLocalTag, string localTag)
        {
            _processorManager.CiscoProcessor.ReferTransfer(callId, newLocalTag, localTag);
        }

        /// <summary>
        /// A new registration resets the privacy default so the first call afterwards captures it
        /// again. The extension is stored before registering so that OnIncomingCall can use it.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void RegisterExtension(string extension, string domain)
        {
            _defaultPrivacy = false;
            _privacyDefaultSet = false;
            _primaryExtension = extension;
            _processorManager.StandardProcessor.RegisterExtension(extension, domain);
        }

        /// <summary>
        /// Keeps the device the call had before the switch so the standard processor can resume it
        /// from that device onto the newly chosen one.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool ResumeCall(CallModel callModel, InvokeSource invokeSource, AudioDeviceTarget? deviceTarget = null)
        {
            return _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.C2C, deviceTarget, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        AudioDeviceTarget priorTarget = callModel.DeviceTarget;
                        callModel.DeviceTarget = result.Device;
                        _processorManager.StandardProcessor.ResumeCall(callModel.CallExtension.Line, callModel.ConnectionId,
                                                                       priorTarget, result.Device);
                    }
                });
        }

        /// <summary>
        /// Same as ResumeCall, but the resume goes to the CiscoProcessor's conference resume.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool ResumeConference(CallModel callModel, InvokeSource invokeSource, AudioDeviceTarget? deviceTarget = null)
        {
            return _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.C2C, deviceTarget, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        AudioDeviceTarget origTarget = callModel.DeviceTarget;
                        callModel.DeviceTarget = result.Device;
                        _processorManager.CiscoProcessor.ResumeConference(callModel.CallExtension.Line, callModel.ConnectionId,
                                                                    origTarget, result.Device);
                    }
                });
        }

        /// <summary>
        /// Same as ResumeCall, but uses the standard processor's transfer resume.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool ResumeTransfer(CallModel callModel, InvokeSource invokeSource, AudioDeviceTarget? deviceTarget = null)
        {
            return _buttonStore.OnConnectionStrategyInvoke<PbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.C2C, deviceTarget, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        AudioDeviceTarget origTarget = callModel.DeviceTarget;
                        callModel.DeviceTarget = result.Device;
                        _processorManager.StandardProcessor.ResumeTransfer(callModel.CallExtension.Line, callModel.ConnectionId,
                                                                           origTarget, result.Device);
                    }
                });
        }

        /// <summary>
        /// Sends the tone string on the given line and connection through the standard processor.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void SendTone(int line, int connectionId, string tone)
        {
            _processorManager.StandardProcessor.SendTone(line, connectionId, tone);
        }

        [HandleProcessCorruptedStateExceptions]
        public void SetCurrentLine(string extension, int line)
        {
            _processorManager.StandardProcessor.SetCurrentLine(extension, line);
        }

        /// <summary>
        /// Goes straight to the processor. ToggleCall is the method that applies mute again after a
        /// device change.
        /// </summary>
        public void SetMute(bool on, AudioDeviceTarget audioDevice)
        {
            _processorManager.StandardProcessor.SetMute(on, audioDevice);
        }

        /// <summary>
        /// On the first call after a reset, the current state is saved as the default before it
        /// changes. For example, with privacy off, SetPrivacy(true) leaves GetPrivacy(true)
        /// returning false and GetPrivacy(false) returning true.
        /// </summary>
        public void SetPrivacy(bool on)
        {
            if (_privacyDefaultSet == false)
            {
                _privacyDefaultSet = true;
                _defaultPrivacy = _privacyOn;
            }

            _processorManager.CiscoProcessor.SetPrivacy(on);
            _privacyOn = on;
        }

        /// <summary>
        /// Applies privacy reported by the CiscoProcessor. Unlike SetPrivacy, it captures the new
        /// value as the default, not the old one.
        /// </summary>
        private void OnPrivacyRefer(bool on)
        {
            _privacyOn = on;

            // when first call, set privacy default same as first call overriding logged in user default
            if (_privacyDefaultSet == false)
            {
                _privacyDefaultSet = true;
                _defaultPrivacy = on;
            }

            // Subscribers are told after both fields have been updated, so GetPrivacy inside a
            // handler already returns the new values.
            PrivacyRefer?.Invoke(on);
        }

        /// <summary>
        /// Starts expiration tracking, then the processor recording, which may replace filePath
        /// through ref. A warning tone session follows only when warning tones are enabled.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void StartRecording(AudioDeviceTarget deviceTarget, ref string filePath)
        {
            _waveFileExpirationManager.Start(deviceTarget, CallType.C2C);
            _processorManager.StandardProcessor.StartRecording(deviceTarget, ref filePath);
            if (_userPreferenceCacheService?.General is not null &&
                _userPreferenceCacheService.General.WarningToneEnabled)
            {
                // The session key is built from the device name, so StopRecording with the same
                // device ends this same session.
                _warningToneService.UpdatePbxSession($"sDt-{deviceTarget}", true,
                                                     _userPreferenceCacheService.General.WarningToneLocalNotificationEnabled,
                                                     deviceTarget);
            }
        }

        /// <summary>
        /// Runs in the reverse order of StartRecording: the warning tone session ends first, then
        /// expiration tracking, then the processor recording.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void StopRecording(AudioDeviceTarget deviceTarget)
        {
            if (_userPreferenceCacheService?.General is not null &&
                _userPreferenceCacheService.General.WarningToneEnabled)
            {
                _warningToneService.UpdatePbxSession($"sDt-{deviceTarget}", false,
                                                     _userPreferenceCacheService.General.WarningToneLocalNotificationEnabled,
                                                     deviceTarget);
            }

            _waveFileExpirationManager.Stop(deviceTarget, CallType.C2C);
            _processorManager.StandardProcessor.StopRecording(deviceTarget);
        }

        [HandleProcessCorruptedStateExceptions]
        public void StopTone(int line)
        {
            _processorManager.StandardProcessor.StopTone(line);
        }

        [HandleProcessCorruptedStateExceptions]
        public void StopPlayTone(int line)
        {
            _processorManager.StandardProcessor.StopPlayTone(line);
        }

        [HandleProcessCorruptedStateExceptions]
        public void SwitchToLine(int line)
        {
            _processorManager.StandardProcessor.SwitchToLine(line);
        }

        [HandleProcessCorruptedStateExceptions]
        public void UnregisterExtension(string extension)
        {
            _processorManager.StandardProcessor.UnregisterExtension(extension);
        }

        /// <summary>
        /// Always passes false as the fourth argument to the processor.
        /// </summary>
        public void UpdateAudioSettings(int aec, int noiseSuppression, int agc)
        {
            _processorManager.StandardProcessor.UpdateAudioSettings(aec, noiseSuppression, agc, false);
        }

        [HandleProcessCorruptedStateExceptions]
        public void UpdateRecordVolume(int volume)
        {
            _processorManager.StandardProcessor.UpdateRecordVolume(volume);
        }

        [HandleProcessCorruptedStateExceptions]
        public void UpdatePlaybackVolume(int volume)
        {
            _processorManager.StandardProcessor.UpdatePlaybackVolume(volume);
        }

        [HandleProcessCorruptedStateExceptions]
        public void UpdatePlaybackVolume2(int volume)
        {
            _processorManager.StandardProcessor.UpdatePlaybackVolume2(volume);
        }

        [HandleProcessCorruptedStateExceptions]
        public void UpdatePlaybackVolume3(int volume)
        {
            _processorManager.StandardProcessor.UpdatePlaybackVolume3(volume);
        }

        /// <summary>
        /// Maps Speaker1, Speaker2 and Speaker3 to the three playback volume methods. Any other
        /// device is ignored without an error.
        /// </summary>
        public void UpdatePlaybackVolumeForDevice(AudioDeviceTarget device, int volume)
        {
            switch (device)
            {
                case AudioDeviceTarget.Speaker1:

                    UpdatePlaybackVolume(volume);
                    break;
                case AudioDeviceTarget.Speaker2:

                    UpdatePlaybackVolume2(volume);
                    break;
                case AudioDeviceTarget.Speaker3:

                    UpdatePlaybackVolume3(volume);
                    break;
            }
        }

        public event Action<string> ExtensionRegistered;

        public event Action<string> ExtensionRegistrationFailed;

        /// <summary>
        /// Raised from the processor's ExtensionUnRegistered event.
        /// </summary>
        public event Action<string> ExtensionUnRegistration;

        public event Action<SipCallInfo> IncomingCall;

        public event Action<SipCallInfo> CallEstablished;

        public event Action<SipCallInfo> OutgoingTrying;

        public event Action<string, int> OutgoingFailed;

        public event Action FailedRefer;

        /// <summary>
        /// Raised with the call id, remote tag and to-tag.
        /// </summary>
        public event Action<string, string, string> CallCleared;

        public event Action<SipCallInfo> CallCompletedElsewhere;

        public event Action<SipCallNotifyInfo> SharedLineActive;

        public event Action<SipCallNotifyInfo> SharedLineHeld;

        public event Action<SipCallNotifyInfo, SipCallNotifyInfo> SharedLineEnded;

        public event Action<SipCallInfo> TransferFailed;

        public event Action<string, bool, int> MessageWaiting;

        public event Action<string, bool, int> MessageWaitingLineNo;

        public event Action<string, string, string> CfwdExtensionLineUpdate;

        public event Action<SipCallUpdateInfo> ProcessUpdateMessage;

        /// <summary>
        /// Raised on the dispatcher thread by ButtonStoreOnReleaseCall for each released device.
        /// </summary>
        public event Action<AudioDeviceTarget, ReleaseReason> ReleaseActiveCall;

        /// <summary>
        /// Raised only after _privacyOn and, on a first call, _defaultPrivacy have been updated.
        /// </summary>
        public event Action<bool> PrivacyRefer;

        public event Action<int, string> FailedDivert;

        public event Action<string, string> HoldRetrieveRefer;

        /// <summary>
        /// Raised on the dispatcher thread instead of ReleaseActiveCall when AutoHold is on and the
        /// release is not global.
        /// </summary>
        public event Action<AudioDeviceTarget, ReleaseReason> OnAutoHold;

        public event Action<SipCallInfo> CallHeld;
    }
}
