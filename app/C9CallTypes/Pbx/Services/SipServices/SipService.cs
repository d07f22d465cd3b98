/*
 * Connects the app's call model to a standard SIP processor and an optional Cisco processor, both
 * taken from the processor manager. Call commands either go straight to a processor, or first
 * through the button store's connection strategy, whose ExecuteResult callback records the granted
 * audio device on the call model and then drives the processor. Setup subscribes private
 * forwarders to the processors' events and re-raises them through this class's own events, and
 * TearDown removes the same handlers, so Setup must run before processor events reach listeners.
 * Release batches from the button store become ReleaseActiveCall or OnAutoHold on the dispatcher.
 * The class also tracks current and default privacy, schedules delayed entrance or exit tones, and
 * ties recording to file expiration and warning-tone sessions.
 */
namespace C9CallTypes.Pbx.Services.SipServices
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using System.Threading.Tasks;
    using C9CallTypes.Pbx.Connection;
    using C9CallTypes.Pbx.Contracts;
    using C9CallTypes.Pbx.Contracts.Connection;
    using C9CallTypes.Pbx.Contracts.Services.CallManager;
    using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
    using C9CallTypes.Pbx.Contracts.Services.SipServices;
    using C9CallTypes.Pbx.Contracts.Services.SipServices.Cisco;
    using C9CallTypes.Pbx.Contracts.Services.SipServices.Standard;
    using C9CallTypes.Pbx.Services.SipServices.Cisco;
    using C9CallTypes.Pbx.Services.SipServices.Standard;
    using C9Logging.Contracts;
    using MineTra.Contracts;
    using DrameNix.Common.Components.Audio;
    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.Components.WarningTone;
    using DrameNix.Common.Concurrency;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CallConnections;
    using DrameNix.Common.DispatcherProvider;
    using BeepFileDirection = DrameNix.Common.Pbx.BeepFileDirection;

    public class SipService : ISipService, IDisposable
    {
        /// <summary>
        /// Tone file played by PlayEntranceTone for every count other than 2; ExitToneFileName
        /// below is used when count is 2.
        /// </summary>
        private const string EntranceToneFileName = "barge_enter_tone.wav";
        private const string ExitToneFileName = "barge_exit_tone.wav";
        /// <summary>
        /// Volume passed to BeepFile when the general preferences or their entrance tone volume are
        /// null; otherwise the volume is derived from EntranceToneVolume.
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
        /// Delayed tone job started by OnEntranceToneRefer; while it is still pending or running,
        /// further tone requests are dropped rather than queued.
        /// </summary>
        private Task _entranceToneTask;
        /// <summary>
        /// Source of the token handed to the delayed tone job; PlayEntranceTone checks it again
        /// before playing, and each scheduled job gets a new source.
        /// </summary>
        private CancellationTokenSource _entranceToneTaskCts;
        /// <summary>
        /// Set by RegisterExtension and copied into ToExtension of incoming calls when the provider
        /// is PbxProviders.Vonage; null until an extension has been registered.
        /// </summary>
        private string _primaryExtension;
        /// <summary>
        /// True once _defaultPrivacy has been captured since the last reset; SetPrivacy and
        /// OnPrivacyRefer only capture a default while this is false.
        /// </summary>
        private bool _privacyDefaultSet;
        /// <summary>
        /// Latest privacy state, updated both by local SetPrivacy calls and by PrivacyRefer from
        /// the Cisco processor; GetPrivacy() returns it.
        /// </summary>
        private bool _privacyOn;
        /// <summary>
        /// Privacy recorded at the first change after a reset and returned by GetPrivacy(true);
        /// RegisterExtension, ResetDefaultPrivacyFlag and TearDown clear it to false.
        /// </summary>
        private bool _defaultPrivacy;

        /// <summary>
        /// Stores the dependencies and subscribes to the button store's release notifications at
        /// once, so release batches reach ButtonStoreOnReleaseCall even before Setup; processor
        /// events are wired separately by Setup.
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
        /// Asks the button store's connection strategy for an active connection on the requested or
        /// chosen device. The ExecuteResult callback stores the granted device on the call model
        /// before answering on the call's line, so later toggle, resume and hold requests read the
        /// device in use. Returns the strategy's outcome.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool AcceptIncomingCall(ICallModel callModel, InvokeSource invokeSource,
            AudioDeviceTarget? deviceTarget = null)
        {
            return _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.Active, deviceTarget, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        callModel.DeviceTarget = result.Device;
                        _processorManager.StandardProcessor.AcceptIncomingCall(callModel.CallExtension.Line, result.Device);
                    }
                });
        }

        /// <summary>
        /// Answers a shared-line call through the Cisco processor after the button store grants a
        /// device; no preferred device is passed. The connection id comes out of the ExecuteResult
        /// callback, so it stays 0 when there is no Cisco processor or when the callback has not
        /// set it by the time of return; callers should treat 0 as no connection.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public int AcceptSharedLine(ICallModel callModel, string connectTo, string localTag, string remoteTag, InvokeSource invokeSource)
        {
            var connId = 0;
            _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.Active, null, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        callModel.DeviceTarget = result.Device;
                        if (_processorManager.CiscoProcessor != null)
                        {
                            connId = _processorManager.CiscoProcessor.AcceptSharedLine(callModel.CallExtension.Number, connectTo, callModel.CallId, localTag, remoteTag, callModel.CallExtension.DisplayName, result.Device);
                        }
                    }
                });
            return connId;
        }

        [HandleProcessCorruptedStateExceptions]
        public void AttendTransferCall(int fromLine, int toLine)
        {
            _processorManager.StandardProcessor.AttendTransferCall(fromLine, toLine);
        }

        /// <summary>
        /// Two paths: a call generated from a shared line bypasses the button store and takes its
        /// device straight from the audio device manager, while any other call goes through the
        /// connection strategy. Both store the barge's connection id and device on the call model.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool BargeLine(ICallModel callModel, string connectTo, string localTag, string remoteTag, IAudioDeviceManager audioDeviceManager, InvokeSource invokeSource)
        {
            // For shared-line calls the method returns true even when nothing was sent, e.g. when
            // the target is AudioDeviceTarget.None or there is no Cisco processor; DeviceTarget
            // and ConnectionId are then left unchanged.
            if (callModel.IsSharedLineGenerated)
            {
                var target = audioDeviceManager.GetTargetDevice(CallType.Pbx);
                if (target != AudioDeviceTarget.None && _processorManager.CiscoProcessor != null)
                {
                    callModel.DeviceTarget = target;
                    callModel.ConnectionId = _processorManager.CiscoProcessor.BargeLine(callModel.CallExtension.Number, connectTo, callModel.CallId, localTag, remoteTag, callModel.CallExtension.DisplayName, target);
                }
                return true;
            }

            var result = _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.Active, null, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        callModel.DeviceTarget = result.Device;
                        if (_processorManager.CiscoProcessor != null)
                            callModel.ConnectionId = _processorManager.CiscoProcessor.BargeLine(callModel.CallExtension.Number, connectTo, callModel.CallId, localTag, remoteTag, callModel.CallExtension.DisplayName, result.Device);
                        // When the strategy asks to keep the mute and the call was muted, mute is
                        // applied again on the granted device, so the barge does not come up
                        // unmuted on it.
                        if (result.KeepMute && callModel.IsMuted)
                        {
                            SetMute(true, result.Device);
                        }
                    }
                });

            return result;
        }

        /// <summary>
        /// Registers the call as active with the button store on its current device without an
        /// ExecuteResult callback, so no processor command is sent; only the button store's view of
        /// connections changes.
        /// </summary>
        public void CreateButtonStoreConnection(ICallModel callModel)
        {
            _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.Active, callModel.DeviceTarget, InvokeSource.User));
        }

        [HandleProcessCorruptedStateExceptions]
        public void BlindTransferCall(int fromLine, string toNumber)
        {
            _processorManager.StandardProcessor.BlindTransferCall(fromLine, toNumber);
        }

        /// <summary>
        /// Handles each PbxConnection in a release batch from the button store and raises
        /// ReleaseActiveCall or OnAutoHold for its device. Every event goes through
        /// Dispatcher.BeginInvoke, so handlers run later on the dispatcher thread, and each queued
        /// action captures its own loop entry and the batch's release reason.
        /// </summary>
        private void ButtonStoreOnReleaseCall(IConnectionResult result, bool globalRelease = false, bool isShutdown = false)
        {
            foreach (var callToRelease in result.ToRelease.OfType<PbxConnection>())
            {
                // A Conference or Transfer entry is skipped when the same batch also holds an
                // Active entry on the same device, so nothing is raised for it. Example: a batch
                // [Transfer on Speaker, Active on Speaker] raises nothing for the Transfer entry,
                // while the Active entry goes through the checks below.
                if ((callToRelease.InvokeMode == PbxInvokeMode.Conference ||
                     callToRelease.InvokeMode == PbxInvokeMode.Transfer) &&
                    result.ToRelease.Any(c => c is PbxConnection { InvokeMode: PbxInvokeMode.Active } connection && connection.Device == callToRelease.Device))
                {
                    continue;
                }

                // When the batch carries a ForceRelease on this device, ReleaseActiveCall is
                // raised for it here, and the auto-hold or release step below is skipped.
                if (result.ToRelease.Any(c => c is PbxConnection { InvokeMode: PbxInvokeMode.ForceRelease } connection && connection.Device == callToRelease.Device))
                {
                    _dispatcherProvider.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            ReleaseActiveCall?.Invoke(callToRelease.Device, result.ReleaseReason);
                        }));
                }

                else if (globalRelease || !(_userPreferenceCacheService?.Pbx?.AutoHold ?? false))
                {
                    // Reached when there is no ForceRelease on this device and either the release
                    // is global or AutoHold is off; null preferences count as AutoHold off. Only a
                    // non-global release with AutoHold on falls through to OnAutoHold below.
                    _dispatcherProvider.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            ReleaseActiveCall?.Invoke(callToRelease.Device, result.ReleaseReason);
                        }));
                }
                else
                {
                    _dispatcherProvider.Dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            OnAutoHold?.Invoke(callToRelease.Device, result.ReleaseReason);
                        }));
                }
            }
        }

        /// <summary>
        /// The null-conditional call makes this a no-op when the processor manager has no Cisco
        /// processor.
        /// </summary>
        public void ConferenceCall(int lineId, int connectionId)
        {
            _processorManager.CiscoProcessor?.ConferenceCall(lineId, connectionId);
        }

        /// <summary>
        /// Places an outgoing call through the standard processor once the button store grants a
        /// device; the connection id returned by the processor is stored on the call model, where
        /// later toggle and resume requests read it.
        /// </summary>
        public bool ConnectToLine(ICallModel callModel, string fromExtension, string toExtension, AudioDeviceTarget deviceTarget, InvokeSource invokeSource)
        {
            var result = _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.Active, deviceTarget, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        callModel.DeviceTarget = result.Device;
                        callModel.ConnectionId = _processorManager.StandardProcessor.ConnectToLine(fromExtension, toExtension,
                            callModel.CallExtension.DisplayName, result.Device);
                    }
                });

            return result;
        }

        /// <summary>
        /// Same flow as ConnectToLine but through the Cisco processor, passing the call id and
        /// dialog tags; the display name comes from the argument rather than from the call model.
        /// </summary>
        public bool ConnectToCiscoLine(string fromExtension, string toExtension,
            string displayName, ICallModel callModel, string localTag, string remoteTag, AudioDeviceTarget deviceTarget, InvokeSource invokeSource)
        {
            var result = _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.Active, deviceTarget, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        callModel.DeviceTarget = result.Device;

                        callModel.ConnectionId = _processorManager.CiscoProcessor.ConnectToLine(fromExtension,
                            toExtension,
                            displayName, callModel.CallId, localTag, remoteTag, result.Device);
                    }
                });

            return result;
        }

        /// <summary>
        /// Skips TearDown when the standard processor is null, because TearDown unsubscribes from
        /// it without a null check; otherwise privacy state is reset and the processor handlers are
        /// removed.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void Dispose()
        {
            if (_processorManager.StandardProcessor == null)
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
        /// With defaultValue true returns the privacy captured at the first change since the last
        /// reset, otherwise the current state. Example: after a reset with privacy off,
        /// SetPrivacy(true) gives GetPrivacy() = true and GetPrivacy(true) = false.
        /// </summary>
        public bool GetPrivacy(bool defaultValue = false) => defaultValue ? _defaultPrivacy : _privacyOn;

        /// <summary>
        /// Reads connection statistics from CAbtoPhoneClass directly rather than from the standard
        /// or Cisco processor.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public string GetStats(int connectionId)
        {
            return _processorManager.CAbtoPhoneClass.GetConnectionStat(connectionId);
        }

        /// <summary>
        /// Ends the connection in the standard processor first, then reports a Release for the call
        /// to the button store with no device.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void HangUpCall(int line, ICallModel callModel, int conn, InvokeSource invokeSource, ReleaseReason reason = ReleaseReason.AudioDevice)
        {

            // Only reasons other than AudioDevice and Unknown are logged as a KPI, so a hang-up
            // with the default AudioDevice reason leaves no KPI entry.
            switch (reason)
            {
                case ReleaseReason.AudioDevice:
                    break;
                case ReleaseReason.Unknown:
                    break;
                default:
                    _logService.Kpi(string.Format("C2C Call released: {0}", reason));
                    break;
            }


            _processorManager.StandardProcessor.HangUpCall(line, conn);

            _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.Release, null, invokeSource));
        }

        /// <summary>
        /// Holds the line in the standard processor first, then sends the button store a Hold
        /// request for the call with no device.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void HoldCall(int line, ICallModel callModel, InvokeSource invokeSource)
        {
            _processorManager.StandardProcessor.HoldCall(line);
            _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.Hold, null, invokeSource));
        }
        /// <summary>
        /// Like HoldCall, but the button store request uses Conference mode with the call's current
        /// device and the fromCloudHub flag; ButtonStoreOnReleaseCall skips Conference entries
        /// whose device also has an Active entry in the same batch.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void HoldConference(int line, ICallModel callModel, bool fromCloudHub, InvokeSource invokeSource)
        {
            _processorManager.StandardProcessor.HoldConference(line);
            _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.Conference, callModel.DeviceTarget, invokeSource, fromCloudHub));
        }

        [HandleProcessCorruptedStateExceptions]
        public void HoldRetrieveCurrentCall(string extension)
        {
            _processorManager.StandardProcessor.HoldRetrieveCurrentCall(extension);
        }

        /// <summary>
        /// Like HoldConference but in Transfer mode; note that invokeSource comes before
        /// fromCloudHub here, the reverse of HoldConference's parameter order.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void HoldTransfer(int line, ICallModel callModel, InvokeSource invokeSource, bool fromCloudHub)
        {
            _processorManager.StandardProcessor.HoldTransfer(line);
            _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.Transfer, callModel.DeviceTarget, invokeSource, fromCloudHub));
        }

        /// <summary>
        /// Sends only a Hold request to the button store for the call; no processor command is
        /// issued, so the processor's line state is not touched.
        /// </summary>
        public void TransferConferenceHoldToHold(ICallModel callModel)
        {
            _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.Hold, null, InvokeSource.User));
        }

        /// <summary>
        /// Lets the next SetPrivacy or PrivacyRefer capture a new default; the current privacy
        /// state is kept as it is.
        /// </summary>
        public void ResetDefaultPrivacyFlag()
        {
            _defaultPrivacy = false;
            _privacyDefaultSet = false;
        }

        public void NotifyCiscoTransferDone(string extension, string callId, string localTag)
        {
            _processorManager.CiscoProcessor.NotifyTransferDone(extension, callId, localTag);
        }

        public void NotifyCiscoTransferTrying(string extension, string newCallId, string newLocalTag, string primaryCallId, string primaryLocalTag, string primaryRemoteTag)
        {
            _processorManager.CiscoProcessor.NotifyTransferTrying(extension, newCallId, newLocalTag, primaryCallId, primaryLocalTag, primaryRemoteTag);
        }

        /// <summary>
        /// Forwarders like this one re-raise processor events on whatever thread the processor
        /// raised them; unlike release handling, they do not go through the dispatcher.
        /// </summary>
        private void OnCallCleared(string callId, string remoteTag, string toTag)
        {
            CallCleared?.Invoke(callId, remoteTag, toTag);
        }

        /// <summary>
        /// An errored call is reported to the button store as ForceRelease with its current device,
        /// which ButtonStoreOnReleaseCall turns into a release regardless of AutoHold when it
        /// appears in a release batch; a normal clear is a plain Release with no device.
        /// </summary>
        public void ReleaseOnCallCleared(ICallModel callModel, bool isErrored = false)
        {
            if (isErrored)
            {
                _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                    new C2CConnectionRequest(callModel, PbxInvokeMode.ForceRelease, callModel.DeviceTarget, InvokeSource.User));
            }
            else
            {
                _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                    new C2CConnectionRequest(callModel, PbxInvokeMode.Release, null, InvokeSource.User));
            }
        }

        private void OnCallCompletedElsewhere(ISipCallInfo sipCallInfo)
        {
            CallCompletedElsewhere?.Invoke(sipCallInfo);
        }

        private void OnCallHeld(ISipCallInfo sipCallInfo)
        {
            CallHeld?.Invoke(sipCallInfo);
        }

        private void OnCallEstablished(ISipCallInfo sipCallInfo)
        {
            CallEstablished?.Invoke(sipCallInfo);
        }

        private void OnCfwdExtensionLineUpdate(string extension, string address, string linenum)
        {
            CfwdExtensionLineUpdate?.Invoke(extension, address, linenum);
        }

        /// <summary>
        /// Schedules PlayEntranceTone after a 2 second delay. A request that arrives while a
        /// scheduled tone is still pending or playing is dropped, so a burst of refers yields one
        /// tone, and the count of the first request decides entrance or exit.
        /// </summary>
        private void OnEntranceToneRefer(int count)
        {
            if (_entranceToneTask != null && !_entranceToneTask.IsCompleted)
            {
                return;
            }

            // Cancelling the old source before replacing it leaves no earlier token uncancelled;
            // the new token goes with the new job and is rechecked in PlayEntranceTone.
            _entranceToneTaskCts?.Cancel();
            _entranceToneTaskCts = new CancellationTokenSource();
            _entranceToneTask = _taskFactory.DelayAndContinue(TimeSpan.FromSeconds(2), _entranceToneTaskCts.Token,
                _ => PlayEntranceTone(count));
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
        /// For PbxProviders.Vonage the call's ToExtension is overwritten with the extension from
        /// the last RegisterExtension before handlers see it; other providers pass it through
        /// unchanged.
        /// </summary>
        private void OnIncomingCall(ISipCallInfo incoming)
        {
            if (_sipConfigSettings.PbxProvider == PbxProviders.Vonage)
            {
                incoming.ToExtension = _primaryExtension;
            }
            IncomingCall?.Invoke(incoming);
        }

        /// <summary>
        /// Subscribes this service's forwarders to the standard processor's events and, only when a
        /// Cisco processor exists, to the Cisco ones. Each call adds the handlers again, so calling
        /// Setup twice without TearDown raises every event twice.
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

            // Shared-line, message-waiting, privacy, entrance-tone and other Cisco events are
            // wired only when the processor manager provides a Cisco processor; without one these
            // events of this class never fire.
            if (_processorManager.CiscoProcessor != null)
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
        /// Clears all privacy state, the current value included, then removes the handlers added by
        /// Setup. It dereferences the standard processor without a check, which is why Dispose
        /// tests it first.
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

            if (_processorManager.CiscoProcessor != null)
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
        /// Moves an active call to another device: the old device is read before DeviceTarget is
        /// overwritten because ToggleDevice needs both, then the call's mute state is applied on
        /// the new device so muting follows the call.
        /// </summary>
        public bool ToggleCall(ICallModel callModel, AudioDeviceTarget target, InvokeSource invokeSource)
        {
            var result = _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.Active, target, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        var oldDevice = callModel.DeviceTarget;
                        callModel.DeviceTarget = result.Device;
                        _processorManager.StandardProcessor.ToggleDevice(callModel.CallExtension.Line, callModel.ConnectionId, oldDevice, result.Device);
                        _processorManager.StandardProcessor.SetMute(callModel.IsMuted, result.Device);
                    }
                });

            return result;
        }

        /// <summary>
        /// Resumes a two-party conference through the Cisco processor using the first extended SIP
        /// instance of each call model for its tags; a model with no instances has its tags passed
        /// as null. Only callModel1 is registered with the button store and given the new device.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool ResumeConferenceN(ICallModel callModel1, ICallModel callModel2, AudioDeviceTarget deviceTarget, InvokeSource invokeSource)
        {
            var sipInstance1 = callModel1.ExtendedSipInstances.FirstOrDefault();
            var sipInstance2 = callModel2.ExtendedSipInstances.FirstOrDefault();

            var result = _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel1, PbxInvokeMode.Active, deviceTarget, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        callModel1.DeviceTarget = result.Device;
                        _processorManager.CiscoProcessor.ResumeConferenceN(callModel1.CallExtension.Line,
                            callModel1.UniqueCallIdentifier, sipInstance1?.LocalTag, sipInstance1?.RemoteTag, callModel2.UniqueCallIdentifier, sipInstance2?.LocalTag, sipInstance2?.RemoteTag);
                    }
                });

            return result;
        }

        /// <summary>
        /// Passes both dialogs' identifiers straight to the Cisco processor without touching the
        /// button store or the call models.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void CancelConferenceN(int line, string callId1, string localTag1, string remoteTag1,
            string callId2, string localTag2, string remoteTag2)
        {
            _processorManager.CiscoProcessor.CancelConferenceN(line, callId1, localTag1, remoteTag1, callId2, localTag2, remoteTag2);
        }

        [HandleProcessCorruptedStateExceptions]
        public void CancelTransfer(int line, string callId1, string localTag1, string remoteTag1,
            string callId2, string localTag2, string remoteTag2)
        {
            _processorManager.CiscoProcessor.CancelTransfer(line, callId1, localTag1, remoteTag1, callId2, localTag2,
                remoteTag2);
        }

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

        private void OnOutgoingTrying(ISipCallInfo establishedInfo)
        {
            OutgoingTrying?.Invoke(establishedInfo);
        }

        private void OnProcessUpdateMessage(ISipCallUpdateInfo info)
        {
            ProcessUpdateMessage?.Invoke(info);
        }
        private void OnSharedLineActive(ISipCallNotifyInfo sipCallNotifySipInfo)
        {
            SharedLineActive?.Invoke(sipCallNotifySipInfo);
        }

        private void OnSharedLineEnded(ISipCallNotifyInfo sipCallNotifySipInfo, ISipCallNotifyInfo replacesWithInfo)
        {
            SharedLineEnded?.Invoke(sipCallNotifySipInfo, replacesWithInfo);
        }

        private void OnSharedLineHeld(ISipCallNotifyInfo sipCallNotifySipInfo)
        {
            SharedLineHeld?.Invoke(sipCallNotifySipInfo);
        }

        private void OnTransferFailed(ISipCallInfo establishedInfo)
        {
            TransferFailed?.Invoke(establishedInfo);
        }

        /// <summary>
        /// Runs after the delay set by OnEntranceToneRefer and first returns if that job's source
        /// was cancelled meanwhile. count 2 selects the exit tone; any other count selects the
        /// entrance tone.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void PlayEntranceTone(int count)
        {
            if (_entranceToneTaskCts?.IsCancellationRequested ?? false)
            {
                return;
            }

            // The preference value is shifted by 70 and divided by 4 with integer division; if the
            // general preferences or the volume are null the whole expression is null and
            // DefaultEntranceVolume (100) is used. Example: EntranceToneVolume 30 gives (30 + 70)
            // / 4 = 25, and 31 gives 101 / 4 = 25.
            var volume = (_userPreferenceCacheService?.General?.EntranceToneVolume + 70) / 4 ?? DefaultEntranceVolume;
            var fileName = count == 2 ? ExitToneFileName : EntranceToneFileName;
            var id = _processorManager.CAbtoPhoneClass?.BeepFile(fileName, volume, BeepFileDirection.Output);
            // BeepFile returning 0 is treated as a failure to play and logged with the file name.
            if (id == 0)
            {
                _logService.Error("Unable to play tone entrance file=" + fileName);
            }
        }

        public void ReferTransfer(string callId, string newLocalTag, string localTag) => _processorManager.CiscoProcessor.ReferTransfer(callId, newLocalTag, localTag);

        /// <summary>
        /// Resets the privacy default so it is captured again for the new registration, and
        /// remembers the extension for OnIncomingCall before registering with the standard
        /// processor.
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
        /// Reactivates a held call through the button store; the device in use before the resume is
        /// read first because the standard processor needs both the old and the granted device.
        /// Unlike ToggleCall, mute is not reapplied here.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool ResumeCall(ICallModel callModel, InvokeSource invokeSource, AudioDeviceTarget? deviceTarget = null)
        {
            var result = _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.Active, deviceTarget, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        var oldDevice = callModel.DeviceTarget;
                        callModel.DeviceTarget = result.Device;
                        _processorManager.StandardProcessor.ResumeCall(callModel.CallExtension.Line, callModel.ConnectionId, oldDevice, result.Device);
                    }
                });

            return result;
        }

        /// <summary>
        /// Same flow as ResumeCall, but the resume goes through the Cisco processor's conference
        /// handling.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool ResumeConference(ICallModel callModel, InvokeSource invokeSource, AudioDeviceTarget? deviceTarget = null)
        {
            var result = _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.Active, deviceTarget, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        var oldDevice = callModel.DeviceTarget;
                        callModel.DeviceTarget = result.Device;
                        _processorManager.CiscoProcessor.ResumeConference(callModel.CallExtension.Line, callModel.ConnectionId, oldDevice, result.Device);
                    }
                });

            return result;
        }

        /// <summary>
        /// Same flow as ResumeCall, using the standard processor's transfer resume.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public bool ResumeTransfer(ICallModel callModel, InvokeSource invokeSource, AudioDeviceTarget? deviceTarget = null)
        {
            var result = _buttonStore.OnConnectionStrategyInvoke<IPbxConnection, C2CConnectionResult>(
                new C2CConnectionRequest(callModel, PbxInvokeMode.Active, deviceTarget, invokeSource)
                {
                    ExecuteResult = result =>
                    {
                        var oldDevice = callModel.DeviceTarget;
                        callModel.DeviceTarget = result.Device;
                        _processorManager.StandardProcessor.ResumeTransfer(callModel.CallExtension.Line, callModel.ConnectionId, oldDevice, result.Device);
                    }
                });

            return result;
        }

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
        /// Also used by BargeLine to restore mute on the device granted for the barge.
        /// </summary>
        public void SetMute(bool on, AudioDeviceTarget audioDevice)
        {
            _processorManager.StandardProcessor.SetMute(on, audioDevice);
        }

        /// <summary>
        /// On the first change since a reset, the current state is stored as the default before the
        /// new value is applied, so the default records privacy as it was before this change. The
        /// Cisco processor is told before _privacyOn is updated.
        /// </summary>
        public void SetPrivacy(bool on)
        {
            if (!_privacyDefaultSet)
            {
                _privacyDefaultSet = true;
                _defaultPrivacy = _privacyOn;
            }
            _processorManager.CiscoProcessor.SetPrivacy(on);
            _privacyOn = on;
        }

        /// <summary>
        /// Unlike SetPrivacy, a first notification from the Cisco processor stores the new value
        /// itself as the default. Example: after a reset, PrivacyRefer(true) sets both current and
        /// default to true, while SetPrivacy(true) would leave the default false.
        /// </summary>
        private void OnPrivacyRefer(bool on)
        {
            _privacyOn = on;
            if (!_privacyDefaultSet)
            {
                _privacyDefaultSet = true;
                _defaultPrivacy = on;
            }

            PrivacyRefer?.Invoke(on);
        }

        /// <summary>
        /// Starts file expiration tracking for the device before the standard processor begins
        /// recording and fills in filePath; a warning tone session is opened only when warning
        /// tones are enabled in the general preferences.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void StartRecording(AudioDeviceTarget deviceTarget, ref string filePath)
        {
            _waveFileExpirationManager.Start(deviceTarget, CallType.Pbx);
            _processorManager.StandardProcessor.StartRecording(deviceTarget, ref filePath);
            if (_userPreferenceCacheService?.General is { WarningToneEnabled: true })
            {
                // The session key is built from the device target, and StopRecording builds the
                // same key, so start and stop address one session per device.
                _warningToneService.UpdatePbxSession($"sDt-{deviceTarget.ToString()}", true, _userPreferenceCacheService?.General.WarningToneLocalNotificationEnabled ?? false, deviceTarget);
            }
        }

        /// <summary>
        /// Reverses StartRecording: the warning tone session is closed first, then expiration
        /// tracking and the recording itself are stopped.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void StopRecording(AudioDeviceTarget deviceTarget)
        {
            if (_userPreferenceCacheService?.General is { WarningToneEnabled: true })
            {
                _warningToneService.UpdatePbxSession($"sDt-{deviceTarget.ToString()}", false, _userPreferenceCacheService?.General.WarningToneLocalNotificationEnabled ?? false, deviceTarget);
            }
            _waveFileExpirationManager.Stop(deviceTarget, CallType.Pbx);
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
        /// The fourth argument to the standard processor is always false from this method.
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
        /// Only Speaker, Speaker2 and Speaker3 map to a playback volume setter; any other device
        /// target is ignored without error.
        /// </summary>
        public void UpdatePlaybackVolumeForDevice(AudioDeviceTarget device, int volume)
        {
            switch (device)
            {
                case AudioDeviceTarget.Speaker:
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
        /// Raised when the standard processor reports ExtensionUnRegistered.
        /// </summary>
        public event Action<string> ExtensionUnRegistration;

        public event Action<ISipCallInfo> IncomingCall;

        public event Action<ISipCallInfo> CallEstablished;

        public event Action<ISipCallInfo> OutgoingTrying;

        public event Action<string, int> OutgoingFailed;

        public event Action FailedRefer;

        public event Action<string, string, string> CallCleared;

        public event Action<ISipCallInfo> CallCompletedElsewhere;

        public event Action<ISipCallNotifyInfo> SharedLineActive;

        public event Action<ISipCallNotifyInfo> SharedLineHeld;

        public event Action<ISipCallNotifyInfo, ISipCallNotifyInfo> SharedLineEnded;

        public event Action<ISipCallInfo> TransferFailed;

        public event Action<string, bool, int> MessageWaiting;

        public event Action<string, bool, int> MessageWaitingLineNo;

        public event Action<string, string, string> CfwdExtensionLineUpdate;

        public event Action<ISipCallUpdateInfo> ProcessUpdateMessage;

        /// <summary>
        /// Raised on the dispatcher by ButtonStoreOnReleaseCall with the device to release and the
        /// batch's reason; OnAutoHold below carries the same arguments for the auto-hold case.
        /// </summary>
        public event Action<AudioDeviceTarget, ReleaseReason> ReleaseActiveCall;

        public event Action<bool> PrivacyRefer;

        public event Action<int, string> FailedDivert;

        public event Action<string, string> HoldRetrieveRefer;

        public event Action<AudioDeviceTarget, ReleaseReason> OnAutoHold;

        /// <summary>
        /// Raised from the standard processor's OnCallHeld event.
        /// </summary>
        public event Action<ISipCallInfo> CallHeld;
    }
}
