/*
 * Reacts to extension divert notifications and carries out the results of line appearance
 * connection requests. Both divert handlers find the extension by id and update its divert state.
 * They then recompute UseCdtDivertIcon across all extensions and raise
 * OnCdtExtDivertStatusChanged. EngageLineAppearanceWithAdditionalCallRequest hands a request to
 * the button store's connection strategy and asks for a line appearance lock only when the result
 * has something to connect. HandleLaOutcomeActions and ProcessButtonAction turn an action result
 * into gateway switch or dial calls, or into reject messages for remote invocations.
 * OnConnectionAndChildren walks a connection tree so that ProcessButtonAction can repeat one
 * gateway call for every line appearance in it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.Mvvm;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using Google.Protobuf;
using System.Reactive.Subjects;
using QuabeVia.Components.ExtensionAppearances;
using C9CallTypes.CloudDialTone.RemoteControl;
using Timer = System.Timers.Timer;
using DrariRia.Dto;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Connection;
using Newtonsoft.Json;
using DrameNix.Common;
using System.Reactive.Linq;
using DrameNix.Common.Components.CallHistory;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.DialPadState;
using System.Collections.ObjectModel;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.CloudDialTone.Services;

public partial class CdtManager : BindableBase, ICdtManager, ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>, IRegistrable
{
    //New CDT Diverts
        private async void OnCdtExtDivertStatusNotification(CdtExtensionDivertLists divertNotification)
        {
            // Unknown extension ids are logged and dropped, so neither the icon flag nor the
            // change event is touched.
            var ext = Extensions.FirstOrDefault(x => x.ExtensionId == divertNotification.ExtensionId);
            if (ext == null)
            {
                _logService.Warn($"Extension id {divertNotification.ExtensionId} does not exist.");
                return;
            }

            // Get the new divert target list
            var diverts = divertNotification.DivertTargets.Select(x => x.Target).ToList();
            // A null current target is compared as an empty string, so an extension with no target
            // counts as present only if the new list holds an empty target.
            bool currentDivertExists = diverts.Contains(ext.DivertTarget ?? string.Empty);

            // Update the divert status target list
            ext.DivertTargetList = new ObservableCollection<string>(diverts);

            // When the selected target is no longer offered, divert is turned off and the target
            // falls back to the first new entry, or null for an empty list. For example, target
            // "B" with new list ["A","C"] gives DivertStatus false and DivertTarget "A".
            if (!currentDivertExists)
            {
                // Update if the current diverts don't exist in the new divert list
                ext.DivertStatus = false;
                ext.DivertTarget = ext.DivertTargetList.FirstOrDefault();
            }

            // Check if cdt divert icon should be used
            UseCdtDivertIcon = Extensions.Any(d => d.DivertStatus && d.IsProvisioned);

            // Raised after UseCdtDivertIcon is recomputed, so subscribers read the updated flag.
            OnCdtExtDivertStatusChanged?.Invoke();
        }

        /// <summary>
        /// Only changes whether the divert toggle can be used; DivertStatus and DivertTarget are
        /// left as they are, but the icon flag is still recomputed.
        /// </summary>
        private async void OnCdtExtDivertManagementNotification(CdtUserExtensionDiverManagement divertNotification)
        {
            var ext = Extensions.FirstOrDefault(x => x.ExtensionId == divertNotification.ExtensionId);
            if (ext == null)
            {
                _logService.Warn($"Extension id {divertNotification.ExtensionId} does not exist.");
                return;
            }

            // Update whether the divert toggle is enabled
            ext.IsDivertToggleEnabled = divertNotification.Divert;

            // Check if cdt divert icon should be used
            UseCdtDivertIcon = Extensions.Any(d => d.DivertStatus && d.IsProvisioned);

            OnCdtExtDivertStatusChanged?.Invoke();

        }


        /// <summary>
        /// EngageLineAppearanceWithAdditionalCallRequest handles the response on giving us permission to CDT. Once we have gotten the OK, we
        /// request a lock on the line appearance; otherwise the speed dial request is stopped.
        /// </summary>
        /// <param name="callRequest">usually either a <see cref="OutCallRequest" /> or <see cref="InCallRequest" /></param>
        private Task EngageLineAppearanceWithAdditionalCallRequest(
            ICdtExtensionAppearanceModel preferredAppearance,
            ICdtSpeedDialViewModel? speedDial,
            bool flipPrivacy, 
            C9CallTypes.CloudDialTone.Contracts.Connection.CloudDialToneInvokeMode invokeMode,
            DrameNix.Common.DialPadState.InvokeSource invokeSource,
            IMessage callRequest,
            ICallHistoryEntry? redialFrom,
            AudioDeviceTarget? audioDeviceTarget)
        {
            // CtiInitiateCallRequest is set only when callRequest is an InitiateCall; any other
            // message type leaves it null.
            var laRequest = new C9CallTypes.CloudDialTone.Connection.CdtExtensionAppearanceRequest(this)
            {
                PreferredAppearance = preferredAppearance,
                SpeedDialInvokedFrom = speedDial,
                Device = audioDeviceTarget,
                CtiInitiateCallRequest = callRequest as InitiateCall
            };
            // The outcome is handled in the ExecuteResult callback, and the method returns a
            // completed task straight away without waiting for it.
            _buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtLaConnectionRequestResult>(
                new CdtLaConnectionRequestRequest(laRequest, invokeMode, audioDeviceTarget, invokeSource)
                {
                    ExecuteResult = r =>
                {
                    // A non-null ToConnect means permission was granted, so the lock is requested
                    // using the preferred appearance's C9RefNum. Otherwise the invoking speed
                    // dial, if there is one, is told to stop.
                    if (r.ToConnect != null)
                    {
                        _cdtInstantMessageService.RequestLockLA(laRequest, redialFrom, preferredAppearance?.C9RefNum, 5);
                    }
                    else speedDial?.StopRequest();
                }
                });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Handles results of unsupervised conference actions and works on the single appearance
        /// underlying ToConnect. A result with no ToConnect that was not invoked remotely causes no
        /// action.
        /// </summary>
        private async Task HandleLaOutcomeActions(CdtUnsupervisedConferenceActionResult actionResult, ICdtExtensionAppearanceModel lineAppearance, bool flipPrivacy, InvokeSource invokeSource, CloudDialToneInvokeMode invokeMode, IMessage callRequest)
        {
            // The KPI entry is written only when a released connection is an SFU connection over
            // this same line appearance.
            if (actionResult.ToRelease.OfType<CloudDialToneConnection>().Any(c => c.Underlying == lineAppearance && c.IsSfu))
            {
                _logService.Kpi($"User is leaving unsupervised conference");
            }
            
            if (actionResult.ToConnect is CloudDialToneConnection cloudDialToneConnection)
            {
                // The cast assumes a CloudDialToneConnection always wraps an extension appearance.
                // This appearance can differ from lineAppearance, which is used for logging and
                // for ToggleDeviceStop.
                var c = (ICdtExtensionAppearanceModel)cloudDialToneConnection.Underlying;
                if (cloudDialToneConnection.IsSwitching)
                {
                    _logService.Info($"Calling GatewayService.SwitchDevice Device={actionResult.ToConnect.Device}, C9RefNum={lineAppearance.C9RefNum}");

                    // The device-stop record is written before SwitchDevice is called.
                    _cloudDialToneActivityRecordService.ToggleDeviceStop(lineAppearance, new SocketObjectRecorder(c.C9RefNum, RecorderReason.CloudDialToneToggleDeviceStop));
                    _gatewayService.SwitchDevice(cloudDialToneConnection.Id, cloudDialToneConnection.Device);
                    c.DeviceToggling = true;
                    // Clearing the flag makes a later result for this connection dial instead of
                    // switching again.
                    cloudDialToneConnection.IsSwitching = false;
                }
                else
                {

                    _logService.Info($"Calling GatewayService.CdtConnect Device={actionResult.ToConnect.Device}, C9RefNum={lineAppearance.C9RefNum}");

                    // Recording is applied only when the button allows recording on demand and the
                    // result carries a value. The appearance's state is updated before the gateway
                    // is told.
                    if (RecordingOnDemandService.RecordingOnDemandEnabledForButton(lineAppearance))
                    {
                        if (actionResult.RecordingOnDemand != null)
                        {
                            c.RecordingOnDemand = actionResult.RecordingOnDemand.Value;
                            c.IsRecordingOn = c.RecordingOnDemand;
                            _gatewayService.EnableRecordingForChannel(c.C9RefNum, actionResult.RecordingOnDemand.Value);
                        }
                    }

                    // Privacy is inverted when flipPrivacy is set; for example, c.Privacy true
                    // with flipPrivacy true dials with privacy false. Mute carries over the
                    // appearance's current state only when KeepMute is set, and is off otherwise.
                    _gatewayService.CloudDialToneDial(
                        cloudDialToneConnection.Id,
                        string.Empty,
                        true,
                        flipPrivacy ? !c.Privacy : c.Privacy,
                        MineTra.Contracts.HoldTypeEnum.HoldOff,
                        cloudDialToneConnection.Device,
                        actionResult.KeepMute ? c.IsMuted : false,
                        false);
                }
            }
            else if(invokeSource == InvokeSource.Remote)
            {
                // Call-mode requests are rejected because nothing was connected.
                if(invokeMode == C9CallTypes.CloudDialTone.Contracts.Connection.CloudDialToneInvokeMode.Call)
                {
                    // Unauthorized results map to DualOptInButtonClick. Otherwise any busy,
                    // initiated or ringing state maps to AlreadyBusyOnCall, and every other state
                    // maps to NotAvailable.
                    var reason = actionResult.Outcome == ConnectionResultOutcome.Unauthorized ? RejectionCode.DualOptInButtonClick : 
                        lineAppearance.State.IsAllBusy || lineAppearance.State.IsInitiated || lineAppearance.State.IsPreRing || lineAppearance.State.IsIRing || lineAppearance.State.IsGRing || lineAppearance.State.IsAllBusy ?
                        RejectionCode.AlreadyBusyOnCall : RejectionCode.NotAvailable;
                    var rejectCallMessage = CdtRemoteHandler.GetRejectMessage(callRequest, reason);
                    _remoteControllerManager.Value.SendReject(rejectCallMessage);
                }

                if(invokeMode == CloudDialToneInvokeMode.Join)
                {
                    // The join is rejected when no released connection has this appearance's
                    // C9RefNum as its Id. This includes an empty ToRelease, because All returns
                    // true for an empty sequence.
                    if(actionResult.ToRelease.All(c => c.Id != lineAppearance.C9RefNum))
                    {
                        var rejectMessageCall = CdtRemoteHandler.GetRejectMessage(callRequest, RejectionCode.NoCallToJoin);
                        _remoteControllerManager.Value.SendReject(rejectMessageCall);
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first and parent-first: the action runs for each node whose Underlying is an
        /// extension appearance. A child that is not an ICloudDialToneConnection becomes null, so
        /// it and everything below it are skipped. A null root does nothing.
        /// </summary>
        private void OnConnectionAndChildren(ICloudDialToneConnection? conn, Action<ICloudDialToneConnection, ICdtExtensionAppearanceModel> action)
        {
            if (conn is not null)
            {
                if (conn.Underlying is ICdtExtensionAppearanceModel la)
                {
                    action(conn, la);
                }

                foreach (var child in conn.Children)
                {
                    OnConnectionAndChildren(child as ICloudDialToneConnection, action);
                }

            }

        }

        /// <summary>
        /// Unlike HandleLaOutcomeActions, this applies the switch or dial to every appearance in
        /// the connected tree. Recording and DeviceToggling are still set only on lineAppearance.
        /// </summary>
        private async Task ProcessButtonAction(CdtActionResult actionResult, ICdtExtensionAppearanceModel lineAppearance, bool flipPrivacy, InvokeSource invokeSource, C9CallTypes.CloudDialTone.Contracts.Connection.CloudDialToneInvokeMode invokeMode, IMessage callRequest)
        {
            if (actionResult.ToConnect is CloudDialToneConnection cloudDialToneConnection)
            {
                if (cloudDialToneConnection.IsSwitching)
                {
                    _logService.Info($"Calling GatewayService.SwitchDevice Device={actionResult.ToConnect.Device}, C9RefNum={lineAppearance.C9RefNum}");

                    // The device-stop record uses lineAppearance's C9RefNum, while the switch
                    // below covers every node.
                    _cloudDialToneActivityRecordService.ToggleDeviceStop(lineAppearance, new SocketObjectRecorder(lineAppearance.C9RefNum, RecorderReason.CloudDialToneToggleDeviceStop));
                    // Each node switches under its own appearance's C9RefNum, using that node's
                    // device.
                    OnConnectionAndChildren(cloudDialToneConnection, (conn, la) => _gatewayService.SwitchDevice(la.C9RefNum, conn.Device));
                    lineAppearance.DeviceToggling = true;
                    cloudDialToneConnection.IsSwitching = false;

                }

                else
                {
                    _logService.Info($"Calling GatewayService.CdtConnect Device={actionResult.ToConnect.Device}, C9RefNum={lineAppearance.C9RefNum}");

                    if (RecordingOnDemandService.RecordingOnDemandEnabledForButton(lineAppearance))
                    {
                        if (actionResult.RecordingOnDemand != null)
                        {
                            lineAppearance.RecordingOnDemand = actionResult.RecordingOnDemand.Value;
                            lineAppearance.IsRecordingOn = lineAppearance.RecordingOnDemand;
                            _gatewayService.EnableRecordingForChannel(lineAppearance.C9RefNum, actionResult.RecordingOnDemand.Value);
                        }
                    }

                    // Each node is dialled with its own Id and device, and with privacy taken from
                    // its own appearance and flipped when flipPrivacy is set. KeepMute is passed
                    // as is, not combined with the current mute state.
                    OnConnectionAndChildren(cloudDialToneConnection, (conn, la) => _gatewayService.CloudDialToneDial(
                        conn.Id,
                        string.Empty,
                        true,
                        flipPrivacy ? !la.Privacy : la.Privacy,
                        MineTra.Contracts.HoldTypeEnum.HoldOff,
                        conn.Device,
                        actionResult.KeepMute,
                        true));
                }
            }
            
            else if (invokeSource == InvokeSource.Remote)
            {
                if (invokeMode == C9CallTypes.CloudDialTone.Contracts.Connection.CloudDialToneInvokeMode.Call)
                {
                    // Same reason choice as in HandleLaOutcomeActions: authorization first, then
                    // busy or ringing states, then NotAvailable.
                    var reason = actionResult.Outcome == ConnectionResultOutcome.Unauthorized ? RejectionCode.DualOptInButtonClick :
                        lineAppearance.State.IsAllBusy || lineAppearance.State.IsInitiated || lineAppearance.State.IsPreRing || lineAppearance.State.IsIRing || lineAppearance.State.IsGRing || lineAppearance.State.IsAllBusy ?
                        RejectionCode.AlreadyBusyOnCall : RejectionCode.NotAvailable;
                    var rejectCallMessage = CdtRemoteHandler.GetRejectMessage(callRequest, reason);
                    _remoteControllerManager.Value.SendReject(rejectCallMessage);
                }

                if(invokeMode == CloudDialToneInvokeMode.Join)
                {
                    // Also rejects when ToRelease is empty, since All is true for an empty
                    // sequence.
                    if (actionResult.ToRelease.All(c => c.Id != lineAppearance.C9RefNum))
                    {
                        var rejectMessageCall = CdtRemoteHandler.GetRejectMessage(callRequest, RejectionCode.NoCallToJoin);
                        _remoteControllerManager.Value.SendReject(rejectMessageCall);
                    }
                }

            }

        }

}
