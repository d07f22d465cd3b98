/*
 * Handles instant-message responses to cloud dial tone conference, transfer, split, drop and mute
 * actions. Each incoming message is either matched to a pending request through ResponseReceived
 * on the button store, or acted on directly. A matched request is then turned into a
 * connection-strategy request whose mode follows from the response, and passed to
 * OnConnectionStrategyInvoke. Most of these requests carry an ExecuteResult callback that drives
 * the gateway service (device switch, dial, mute, volume) and updates the shared links between a
 * leg-one model and its ConferenceLegTwos. ResetVolumes restores each leg's own volume and unmutes
 * it once a conference attempt ends.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pbx;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.StateStore;
using DrameNix.Common.Helpers;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Alerts.Models;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Contracts.Media;
using C9StateMachine;
using QuabeVia.APIModels;
using QuabeVia.Base;
using QuabeVia.Base.Global;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.Notifications;
using QuabeVia.ConnectionStrategy.Cdt.Components;
using QuabeVia.Media;
using QuabeVia.Models;
using QuabeVia.Services;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Mode = DrameNix.Common.DialPadState.CallConnections.CloudDialToneInvokeMode;


namespace QuabeVia.Components.Cdt
{
    public partial class CdtManager : BindableBase, ICdtManager, ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>, IRegistrable
    {
        /// <summary>
        /// Picks one of three modes from the SFU socket replies, checked in this order. If any
        /// socket has no message yet, it keeps waiting. If any result is not "success", it cancels
        /// the wait. Otherwise it confirms the conference. Example: {A: success, B: null} waits,
        /// {A: success, B: busy} cancels, {A: success, B: success} confirms.
        /// </summary>
        private void ProcessCompleteSfuConferenceResponse(CdtCompleteConferenceTransferRequest request)
        {
            // The direct casts throw if a connection is not a ConnectionBase, while `as` yields
            // null when Underlying is not a CDT model. Both legs are captured by the callbacks
            // below.
            var baseLeg = ((ConnectionBase)request.LegOneConnection).Underlying as ICdtExtensionAppearanceModel;
            var legTwo = ((ConnectionBase)request.LegTwoConnection).Underlying as ICdtExtensionAppearanceModel;

            // A null Message also counts as a failure here. Because the null check comes first,
            // the failure branch only ever sees non-null messages. The comparison with "success"
            // is exact and case-sensitive.
            List<SfuInfo> responseFailures = request.SfuSocketIds.Values.Where(s => s.Message?.Result != "success").ToList();

            if (request.SfuSocketIds.Values.Any(s => s.Message == null ))
            {
                _buttonStore.Value.OnConnectionStrategyInvoke(new CdtSfuConferenceResponseRequest(request, Mode.WaitForResponse, InvokeSource.LocalInstantMessage) {ExecuteResult = responseResult =>
                {
                    if (responseResult.RequestValid)
                    {
                        // Leg two is detached only when the link holds both ways: it is in leg
                        // one's list and it points back to leg one. A one-sided link is left
                        // untouched.
                        if (responseResult.ShouldDecoupleLeg2 && responseResult.OriginalRequest.LegOneModel.ConferenceLegTwos.Contains(responseResult.OriginalRequest.LegTwoModel))
                        {
                            if (responseResult.OriginalRequest.LegTwoModel.ConferenceLegOne == responseResult.OriginalRequest.LegOneModel)
                            {
                                responseResult.OriginalRequest.LegOneModel.ConferenceLegTwos.Remove(responseResult.OriginalRequest.LegTwoModel);
                                responseResult.OriginalRequest.LegTwoModel.ConferenceLegOne = null;
                            }
                        }
                    }
                    else
                    {
                        // On an invalid response, every leg two is unlinked from the base leg. The
                        // ToList snapshot lets the loop remove items from the very collection it
                        // walks.
                        if (baseLeg != null)
                        {
                            foreach (ICdtExtensionAppearanceModel leg in baseLeg.ConferenceLegTwos.ToList())
                            {
                                baseLeg.ConferenceLegTwos.Remove(leg);
                                leg.ConferenceLegOne = null;
                            }
                        }
                    }

                    // The failure reason is shown only when it is non-empty, whether or not the
                    // request was valid.
                    if (!string.IsNullOrEmpty(responseResult.FailureReason))
                    {
                        _notificationService.Publish(responseResult.FailureReason, NotificationLevel.Error);
                    }

                    // Volumes and mute state are restored on every outcome of the waiting
                    // callback.
                    ResetVolumes(baseLeg, legTwo);
                }});
            }
            else if (responseFailures.Any())
            {
                // Distinct drops repeated messages before they are joined into the warning text.
                string responses = string.Join(", ", responseFailures.Select(s => s.Message).Distinct());

                // Only the first failure's Result is named, followed by the full list of distinct
                // messages.
                _logService.Warn($"Conference response failed {responseFailures.First().Message.Result} - {responses}");

                // Same callback body as the waiting branch, but the CancelWaitForResponse mode
                // ends the wait on the request.
                _buttonStore.Value.OnConnectionStrategyInvoke(new CdtSfuConferenceResponseRequest(request, Mode.CancelWaitForResponse, InvokeSource.LocalInstantMessage) {ExecuteResult = responseResult =>
                {
                    if (responseResult.RequestValid)
                    {
                        if (responseResult.ShouldDecoupleLeg2 && responseResult.OriginalRequest.LegOneModel.ConferenceLegTwos.Contains(responseResult.OriginalRequest.LegTwoModel))
                        {
                            if (responseResult.OriginalRequest.LegTwoModel.ConferenceLegOne == responseResult.OriginalRequest.LegOneModel)
                            {
                                responseResult.OriginalRequest.LegOneModel.ConferenceLegTwos.Remove(responseResult.OriginalRequest.LegTwoModel);
                                responseResult.OriginalRequest.LegTwoModel.ConferenceLegOne = null;
                            }
                        }
                    }
                    else
                    {
                        if (baseLeg != null)
                        {
                            foreach (ICdtExtensionAppearanceModel leg in baseLeg.ConferenceLegTwos.ToList())
                            {
                                baseLeg.ConferenceLegTwos.Remove(leg);
                                leg.ConferenceLegOne = null;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(responseResult.FailureReason))
                    {
                        _notificationService.Publish(responseResult.FailureReason, NotificationLevel.Error);
                    }

                    ResetVolumes(baseLeg, legTwo);
                }});
            }
            else
            {
                _buttonStore.Value.OnConnectionStrategyInvoke(new CdtSfuConferenceResponseRequest(request, Mode.ConfirmConference, InvokeSource.LocalInstantMessage){ExecuteResult = responseResult =>
                {
                    if (responseResult.RequestValid)
                    {
                        CdtCompleteConferenceTransferRequest originalRequest = responseResult.OriginalRequest;
                        CloudDialToneConnection toConnect = responseResult.ToConnect;
                        // An add-conference-leg activity record is written for leg one, with the
                        // conference users taken from its last received SO.
                        if (responseResult.ShouldGenerateARForAddLeg)
                        {
                            _cloudDialToneActivityRecordService.UpdateCloudDialToneActivityRecord(
                                (CdtExtensionAppearanceModel)originalRequest.LegOneModel,
                                new CrAction(Cr.Event, CrEvent.AddConfLeg, CrUcid.None),
                                originalRequest.LegOneModel.LastReceivedSo.GetConfUsers(_userInfoCacheService.Value.UserName),
                                originalRequest.LegOneModel.LastReceivedSo.DeviceFailureFlag);
                        }
                        // Leg two is switched to the target device before anything is dialed, and
                        // only when the result names a leg to switch.
                        if (responseResult.Leg2ToSwitchDevice != null)
                        {
                            _gatewayService.SwitchDevice(responseResult.Leg2ToSwitchDevice.Id, responseResult.ToConnect.Device);
                        }

                        // Leg two is muted and set to zero volume before leg one is dialed onto
                        // the target device.
                        _gatewayService.MuteChannel(originalRequest.LegTwoModel.C9RefNum, true);

                        _gatewayService.DirectSetChannelVolume(originalRequest.LegTwoModel.C9RefNum, 0);

                        // Leg two's privacy is toggled to match leg one when the two differ.
                        if (originalRequest.LegTwoModel.Privacy != originalRequest.LegOneModel.Privacy)
                        {
                            originalRequest.LegTwoModel.TogglePrivacyGateway();
                        }

                        // Dials leg one onto the target device with an empty number, using leg
                        // one's privacy and the SwitchFromUserPhone hold type.
                        _gatewayService.CloudDialToneDial(originalRequest.LegOneModel.C9RefNum, string.Empty, true, originalRequest.LegOneModel.Privacy, HoldTypeEnum.SwitchFromUserPhone, responseResult.ToConnect.Device);

                        // Leg one gets back its own volume once it is dialed.
                        _gatewayService.DirectSetChannelVolume(originalRequest.LegOneModel.C9RefNum, originalRequest.LegOneModel.GetVolume());

                        // Every child is dialed except leg two, which is dialed only when
                        // ShouldResumeLeg2 is set. Example: children {L2, X} with ShouldResumeLeg2
                        // false dials only X; with it true, both are dialed. Each dialed child is
                        // then set to zero volume.
                        foreach (var child in toConnect.Children.Where(c => c.Id != originalRequest.LegTwoModel.C9RefNum || responseResult.ShouldResumeLeg2))
                        {
                            _gatewayService.CloudDialToneDial(child.Id, string.Empty, true, originalRequest.LegOneModel.Privacy, HoldTypeEnum.SwitchFromUserPhone, responseResult.ToConnect.Device, true, false);

                            _gatewayService.DirectSetChannelVolume(child.Id, 0);
                        }
                    }
                    else
                    {
                        // In the confirm branch, failure publishes the reason first, then unlinks
                        // every leg two and restores volumes.
                        if (!string.IsNullOrEmpty(responseResult.FailureReason))
                        {
                            _notificationService.Publish(responseResult.FailureReason, NotificationLevel.Error);
                        }

                        if (baseLeg != null)
                        {
                            foreach (ICdtExtensionAppearanceModel leg in baseLeg.ConferenceLegTwos.ToList())
                            {
                                baseLeg.ConferenceLegTwos.Remove(leg);
                                leg.ConferenceLegOne = null;
                            }
                        }

                        ResetVolumes(baseLeg, legTwo);
                    }
                }});
            }
        }

        /// <summary>
        /// Always uses the ConfirmConference mode. The callback connects the result's target,
        /// releases the request's connection if there is one, and resets volumes.
        /// </summary>
        private void ProcessCompleteUnsupervisedConferenceResponse(CdtCompleteConferenceTransferRequest request)
        {
            _buttonStore.Value.OnConnectionStrategyInvoke(new CdtUnsupervisedConfInstantMessageReceiveRequest(request, Mode.ConfirmConference, InvokeSource.LocalInstantMessage){ExecuteResult = responseResult =>
            {
                if (responseResult.ToConnect != null)
                {
                    // A direct cast, so it throws if Underlying is not a CDT model.
                    ICdtExtensionAppearanceModel model = (ICdtExtensionAppearanceModel)responseResult.ToConnect.Underlying;

                    // A switching connection moves to its new device instead of being redialed.
                    // The device-toggle activity is stopped first. DeviceToggling is then set and
                    // IsSwitching cleared, so the switch is not repeated.
                    if (responseResult.ToConnect.IsSwitching)
                    {
                        _logService.Info($"Calling GatewayService.SwitchDevice Device={responseResult.ToConnect.Device}, C9RefNum={responseResult.ToConnect.Id}");

                        _cloudDialToneActivityRecordService.ToggleDeviceStop(model);

                        _gatewayService.SwitchDevice(model.C9RefNum, responseResult.ToConnect.Device);
                        model.DeviceToggling = true;
                        responseResult.ToConnect.IsSwitching = false;
                    }
                    else
                    {
                        _gatewayService.CloudDialToneDial(model.C9RefNum, string.Empty, true, model.Privacy, HoldTypeEnum.SwitchFromUserPhone, responseResult.ToConnect.Device);
                    }
                }

                // The connection to release comes from the original request, not the result. It is
                // disconnected even when ToConnect is null.
                if (request.ConnectionToRelease != null)
                {
                    _gatewayService.DisconnectFromChannel(request.ConnectionToRelease.Id, true);
                }

                // Volumes are reset using the request's own leg models.
                ResetVolumes(request.LegOneModel, request.LegTwoModel);
            }});
        }

        /// <summary>
        /// Sets each leg-two member, the base leg and leg two to their own GetVolume value, then
        /// unmutes them. Volume is always set before unmuting. Both arguments are dereferenced, and
        /// a leg two that is also in the list is simply set twice.
        /// </summary>
        private void ResetVolumes(ICdtExtensionAppearanceModel baseLeg, ICdtExtensionAppearanceModel legTwo)
        {
            foreach (ICdtExtensionAppearanceModel member in baseLeg.ConferenceLegTwos.ToList())
            {
                _gatewayService.DirectSetChannelVolume(member.C9RefNum, member.GetVolume());
                _gatewayService.MuteChannel(member.C9RefNum, false);
            }

            _gatewayService.DirectSetChannelVolume(baseLeg.C9RefNum, baseLeg.GetVolume());
            _gatewayService.MuteChannel(baseLeg.C9RefNum, false);

            _gatewayService.DirectSetChannelVolume(legTwo.C9RefNum, legTwo.GetVolume());
            _gatewayService.MuteChannel(legTwo.C9RefNum, false);
        }

        /// <summary>
        /// ResponseReceived hands over the pending request that matches the message. The `as` cast
        /// passes null if that request is of another type.
        /// </summary>
        private void ProcessCompleteSfuConferenceResponseIm(InstantMessage msg)
        {
            _buttonStore.Value.ResponseReceived(msg, request => ProcessCompleteSfuConferenceResponse(request as CdtCompleteConferenceTransferRequest));
        }

        private void ProcessCompleteUnsupervisedConferenceResponseIm(InstantMessage msg)
        {
            // Same routing as above, but the matched request goes to the unsupervised conference
            // handler.
            _buttonStore.Value.ResponseReceived(msg, request => ProcessCompleteUnsupervisedConferenceResponse(request as CdtCompleteConferenceTransferRequest));
        }

        private void ProcessSplitLegTwoResponse(InstantMessage msg)
        {
            // Only a failed split produces any action: a warning and an error notification.
            // Success is silent.
            if (msg.Status == InstantMessageStatus.Failed)
            {
                _logService.Warn($"Failed to split conference leg2 C9ref = {msg.Ref}");
                _notificationService.Publish("Failed to split sub conference call", NotificationLevel.Error);
            }
        }

        private void ProcessCompleteTransferResponse(InstantMessage msg)
        {
            // A failure cancels the wait on the transfer, while any other status confirms it. Both
            // paths pass the message's Ref, Base and Target.
            if (msg.Status == InstantMessageStatus.Failed)
            {
                _logService.Warn($"Transfer Failed {msg.StatusMsg}");
                _notificationService.Publish("Transfer Failed", NotificationLevel.Error);

                _buttonStore.Value.OnConnectionStrategyInvoke(new CdtConfTransferResponseRequest(msg.Ref, msg.Base, msg.Target, Mode.CancelWaitForResponse, InvokeSource.LocalInstantMessage));
            }
            else
            {
                _buttonStore.Value.OnConnectionStrategyInvoke(new CdtConfTransferResponseRequest(msg.Ref, msg.Base, msg.Target, Mode.ConfirmTransfer, InvokeSource.LocalInstantMessage));
            }
        }

        private void ProcessAutoDropResponse(InstantMessage msg)
        {
            // A success drops the conference member identified by the sender's socket id. A
            // failure is only logged.
            if (msg.Status == InstantMessageStatus.Success)
            {
                _buttonStore.Value.OnConnectionStrategyInvoke( new CdtUnsupervisedConferenceImActionRequest(msg.FromSocketId, CloudDialToneImInvokeMode.Drop, InvokeSource.InstantMessage));
            }
            else
            {
                _logService.Warn($"Drop conference failed socketId:{msg.FromSocketId}");
            }
        }

        private void ProcessMuteResponse(InstantMessage msg)
        {
            if (msg.Status == InstantMessageStatus.Success)
            {
                // The message text is compared case-insensitively with the mute action string.
                // Example: "MUTE" against "mute" selects Receive, and any other text selects
                // UndoReceive.
                var mute = string.Equals(msg.Msg, _cdtInstantMessageService.GetActionStringByEnum(CdtInstantMessageService.CdtConferenceAction.Mute), StringComparison.InvariantCultureIgnoreCase);

                _buttonStore.Value.OnConnectionStrategyInvoke(new CdtUnsupervisedConferenceImActionRequest(msg.FromSocketId,  mute ? CloudDialToneImInvokeMode.Receive : CloudDialToneImInvokeMode.UndoReceive, InvokeSource.InstantMessage) { ExecuteResult = result =>
                {
                    // Only connections of type CloudDialToneConnection that carry a CDT model are
                    // handled. The mute is applied through OnConnectionAndChildren by connection
                    // Id, while the log line shows the model's C9RefNum.
                    foreach (CloudDialToneConnection connection in result.ToMute.OfType<CloudDialToneConnection>())
                    {
                        if (connection.Underlying is ICdtExtensionAppearanceModel legOne)
                        {
                            _logService.Info($"Calling GatewayService.MuteChannel C9RefNum={legOne.C9RefNum}, mute");

                            OnConnectionAndChildren(connection, (conn, la) => { _gatewayService.MuteChannel(((ConnectionBase)conn).Id, true); });
                        }
                    }

                    // Same filtering as the mute loop, but each channel is unmuted by connection
                    // Id.
                    foreach (CloudDialToneConnection connection in result.ToUnmute.OfType<CloudDialToneConnection>())
                    {
                        if (connection.Underlying is ICdtExtensionAppearanceModel legOne)
                        {
                            _logService.Info($"Calling GatewayService.MuteChannel C9RefNum={legOne.C9RefNum}, unmute");

                            OnConnectionAndChildren(connection, (conn, la) => { _gatewayService.MuteChannel(conn.Id, false); });
                        }
                    }
                }});
            }
            else
            {
                // A failed response logs the socket id and message text and changes no channel
                // state.
                _logService.Warn($"Mute conference failed socketId:{msg.FromSocketId}, mute:{msg.Msg}");
            }
        }
    }
}
