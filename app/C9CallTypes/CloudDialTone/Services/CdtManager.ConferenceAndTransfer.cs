/*
 * Handles the transfer and conference steps for cloud dial tone line appearances: putting calls on
 * transfer or conference hold, completing supervised and unsupervised conferences, completing
 * transfers, releasing call well items, sending DTMF tones and tracking registration state. Each
 * action builds a request object and hands it to the button store's connection strategy. The
 * strategy's ExecuteResult callback then drives the gateway, instant message or notification
 * services. The conference methods first fill in SFU socket ids, the conference id and a success
 * flag on the request through a REST call, so the strategy and the later handlers see those
 * results. RegisterCount drives RegistrationStatus, while IsRegistered pushes each change to the
 * cloud hub, the button board and the event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C9CallTypes.CloudDialTone.CallWell;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Services.Json;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using QuabeVia.Components.ExtensionAppearances;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Prism.Events;
using Prism.Mvvm;

namespace C9CallTypes.CloudDialTone.Services
{
    public partial class CdtManager : BindableBase, ICdtManager, ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>, IRegistrable
    {
        /// <summary>
        /// Copies the user's remember-device-on-held-calls preference onto the button before the
        /// strategy runs, then requests a blind transfer. The gateway dial happens only when the
        /// strategy's chosen connection is a concrete CloudDialToneConnection; any other result
        /// sends nothing.
        /// </summary>
        public void TransferHold(ICdtExtensionAppearanceModel button, InvokeSource invokeSource, bool fromCloudHub = false)
        {
            button.ShouldRememberDevice = _userPreferenceCacheService.General.RememberDeviceOnHeldCalls;

            _buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(new CdtActionRequest(button, CloudDialToneInvokeMode.MakeBlindTransfer, button.AudioDeviceType, invokeSource, false, fromCloudHub)
            {
                ExecuteResult = (actionResult) =>
                {
                    if (actionResult.ToConnect is CloudDialToneConnection)
                    {
                        // Dials with the TransferHold hold type on the device of the connection
                        // the strategy picked, carrying the button's privacy and mute state.
                        _gatewayService.CloudDialToneDial(button.C9RefNum, string.Empty, true, button.Privacy, HoldTypeEnum.TransferHold, actionResult.ToConnect.Device, button.IsMuted);
                    }
                }
            });
        }

        /// <summary>
        /// Works like TransferHold but uses the conference-hold mode and
        /// HoldTypeEnum.ConferenceHold. The dial is sent once for each connection and appearance
        /// pair that OnConnectionAndChildren yields, not only for the button itself.
        /// </summary>
        public void ConferenceHold(ICdtExtensionAppearanceModel button, InvokeSource invokeSource, bool fromCloudHub = false)
        {
            button.ShouldRememberDevice = _userPreferenceCacheService.General.RememberDeviceOnHeldCalls;

            _buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(new CdtActionRequest(button, CloudDialToneInvokeMode.MakeConferenceHold, button.AudioDeviceType, invokeSource, false, fromCloudHub)
            {
                ExecuteResult = (actionResult) =>
                {
                    if (actionResult.ToConnect is CloudDialToneConnection)
                    {
                        _logService.Info("Calling Conference Hold C9RefNum=" + button.C9RefNum);
                        // Each dial uses the pair's own C9RefNum, privacy and mute values together
                        // with that connection's device, so the related appearances can differ
                        // from the button that was pressed.
                        OnConnectionAndChildren(actionResult.ToConnect,
                            (conn, la) =>
                            {
                                _gatewayService.CloudDialToneDial(la.C9RefNum, string.Empty, true, la.Privacy,
                                    HoldTypeEnum.ConferenceHold, conn.Device, la.IsMuted);
                            });
                    }
                }
            });
        }

        /// <summary>
        /// Asks the button store for a request. If it is not a
        /// CdtCompleteConferenceTransferRequest, the method returns quietly with no notification.
        /// In CreateSfu or JoinSfu mode it first obtains SFU socket ids from the REST service. With
        /// any other mode it goes straight to the strategy.
        /// </summary>
        public async Task CompleteConference(ICdtExtensionAppearanceModel leg2ToJoin, InvokeSource invokeSource)
        {
            ISfuRequest requestParameter = await _buttonStore.Value.GetRequestParameterForCompleteConference(leg2ToJoin);

            if (!(requestParameter is CdtCompleteConferenceTransferRequest))
            {
                return;
            }

            CdtCompleteConferenceTransferRequest request = (CdtCompleteConferenceTransferRequest)requestParameter;
            if (request.SfuMode == SfuMode.CreateSfu || request.SfuMode == SfuMode.JoinSfu)
            {
                var parameters = new Dictionary<string, string>
                {
                    {"cmd", "conference"},
                    {"action", "sfu"}
                };
                // Joining passes leg one's existing conference id, so the server adds participants
                // to that conference instead of creating one.
                if (request.SfuMode == SfuMode.JoinSfu)
                {
                    parameters["conferenceId"] = request.LegOneConnection.ConferenceId;
                }
                var participantsDto = new ParticipantsDto();
                // The participant list holds one C9Ref for each key of SfuSocketIds; the same keys
                // are matched against the server's reply below.
                foreach (var socketId in request.SfuSocketIds)
                {
                    participantsDto.Participants.Add(new C9Ref(socketId.Key));
                }

                // CamelCaseNamingStrategy(false, true) leaves dictionary keys as they are but
                // camel-cases property names, even ones given explicit JSON names.
                var post = JsonConvert.SerializeObject(participantsDto,
                    new JsonSerializerSettings()
                    {
                        ContractResolver = new DefaultContractResolver
                        {
                            NamingStrategy = new CamelCaseNamingStrategy(false, true)
                        }
                    });

                StatusResponse<SocketResponseInfo> response;
                // CreateSfu uses POST and JoinSfu uses PATCH; both share the same error text and
                // read the same response shape.
                if (request.SfuMode == SfuMode.CreateSfu)
                {
                    response =
                        await _restCallService.PostAsync<SocketResponseInfo>(parameters, "Failed to obtain CONF SFU info", post);
                }
                else
                {
                    response =
                        await _restCallService.PatchAsync<SocketResponseInfo>(parameters, "Failed to obtain CONF SFU info", post);
                }
                // A non-success status only clears the flag. Unlike the empty-data case below,
                // nothing is logged here.
                if (response.IsSuccessStatusCode)
                {
                    if (response.Data != null && response.Data.Any())
                    {
                        // Only the first SocketResponseInfo in the reply is read; any further
                        // entries are ignored.
                        SocketResponseInfo socketResponseInfo = response.Data.First();
                        foreach (KeyValuePair<string, string> kvp in socketResponseInfo.SocketIds)
                        {
                            // A socket id returned for a leg that was not requested marks the
                            // request as failed and is not stored.
                            var key = request.SfuSocketIds.Keys.FirstOrDefault(k => k == kvp.Key);

                            if (key != null)
                            {
                                request.SfuSocketIds[key].SfuSocketId = kvp.Value;
                            }
                            else
                            {
                                request.SocketResultSucceed = false;
                                _logService.Error("Failed to retrieve conference SFU info from server");
                            }
                        }

                        // Success is recomputed from the request's own entries: every value in
                        // SfuSocketIds must end with a non-empty SfuSocketId. For example, if keys
                        // A and B were sent but only A came back, B keeps whatever id it already
                        // had.
                        request.SocketResultSucceed = request.SfuSocketIds.Values.All(v => !String.IsNullOrEmpty(v.SfuSocketId));
                        if (!request.SocketResultSucceed)
                        {
                            _logService.Error("Incomplete SFU data returned from server.");
                        }
                        // This check runs after the socket check, so a missing conference id
                        // forces failure even when every socket id was filled in.
                        if (string.IsNullOrEmpty(socketResponseInfo.ConferenceId))
                        {
                            request.SocketResultSucceed = false;
                            _logService.Error("Failed to retrieve conference ID info from server");
                        }
                        // The conference id is copied even when it is empty, which overwrites any
                        // earlier value on the request.
                        request.ConferenceId = socketResponseInfo.ConferenceId;
                    }
                    else
                    {
                        request.SocketResultSucceed = false;
                        _logService.Error("Empty SFU data returned from server.");
                    }
                }
                else
                {
                    request.SocketResultSucceed = false;
                }
                // The method does not return on failure. The request, now carrying the flag and
                // this reason, still goes to the connection strategy below.
                if (!request.SocketResultSucceed)
                {
                    request.SocketResultFailureReason = "Unable to complete conference. Please try again.";
                }
            }

            _logService.Info($"Requesting conference {request.LegTwoModel.C9RefNum} - {request.ConferenceAction}");

            // Passes a null target device. The whole outcome is handled in the callback.
            _buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtConfTransferRequestResult>(new CdtConfTransferRequestRequest(request, CloudDialToneInvokeMode.CompleteConference, null, invokeSource)
            {
                ExecuteResult = (result) =>
                {
                    if (result.Succeed)
                    {
                        // Links the legs both ways: leg one lists leg two among its conference leg
                        // twos, and leg two points back to leg one.
                        request.LegOneModel.ConferenceLegTwos.Add(request.LegTwoModel);
                        request.LegTwoModel.ConferenceLegOne = request.LegOneModel;

                        // On the gateway queue, the SFU request and its response handler are
                        // registered before the conference instant message is sent. This only
                        // happens when an SFU mode was in use.
                        _gatewayService.RunOnGatewayQueue((g) =>
                        {
                            if (request.SfuMode != SfuMode.None)
                            {
                                _buttonStore.Value.AddSfuRequest(request, _taskFactory, (r) =>
                                {
                                    ProcessCompleteSfuConferenceResponse(r as CdtCompleteConferenceTransferRequest);
                                });
                            }
                            _cdtInstantMessageService.RequestConference(request);
                        });
                    }
                    else
                    {
                        // On failure the legs are not linked and only the strategy's reason is
                        // shown as a warning.
                        _notificationService.Publish(result.FailureReason, NotificationLevel.Warning);
                    }
                }
            });
        }

        /// <summary>
        /// Unlike CompleteConference, a request of the wrong type shows a warning to the user. The
        /// REST call uses the meeting command and runs for every SfuMode. Socket ids are matched
        /// leg by leg, far-end legs may lack one, and failed results split the legs listed by the
        /// strategy.
        /// </summary>
        public async Task CompleteUnsupervisedConference(ICdtExtensionAppearanceModel leg2ToJoin, InvokeSource invokeSource)
        {
            ISfuRequest requestParameter = await _buttonStore.Value.GetRequestParameterForCompleteUnsupervisedConference(leg2ToJoin);

            if (!(requestParameter is CdtCompleteConferenceTransferRequest request))
            {
                _notificationService.Publish("Unable to complete conference. Please try again.", NotificationLevel.Warning);
                return;
            }

            var parameters = new Dictionary<string, string>
            {
                {"cmd", "meeting"},
                {"action", "sfu"}
            };
            if (request.SfuMode == SfuMode.JoinSfu)
            {
                // The meeting id is percent-encoded before use, so for example "a b" becomes
                // "a%20b". The op value of add tells the server to extend the existing meeting.
                parameters["meetingId"] = Uri.EscapeDataString(request.ConferenceId);
                parameters["op"] = "add";
            }
            var participantsDto = new ParticipantsDto();

            foreach (var socketId in request.SfuSocketIds)
            {
                participantsDto.Participants.Add(new C9Ref(socketId.Key));
            }

            var post = JsonConvert.SerializeObject(participantsDto,
                new JsonSerializerSettings()
                {
                    ContractResolver = new DefaultContractResolver
                    {
                        NamingStrategy = new CamelCaseNamingStrategy(false, true)
                    }
                });

            StatusResponse<UnsupervisedSocketResponseInfo> response;
            // Any mode other than CreateSfu, including None, sends a PATCH.
            if (request.SfuMode == SfuMode.CreateSfu)
            {
                response =
                    await _restCallService.PostAsync<UnsupervisedSocketResponseInfo>(parameters, "Failed to obtain CONF SFU info", post);
            }
            else
            {
                response =
                    await _restCallService.PatchAsync<UnsupervisedSocketResponseInfo>(parameters, "Failed to add new appearance to CONF SFU", post);
            }

            // Starts as success; each failure branch below clears the flag.
            request.SocketResultSucceed = true;

            if (response.IsSuccessStatusCode)
            {
                if (response.Data != null && response.Data.Any())
                {
                    UnsupervisedSocketResponseInfo socketResponseInfo = response.Data.First();
                    // Walks the requested legs rather than the server's keys. For example, with
                    // legs A and B and a reply containing only A: if B is connected as far end, a
                    // warning is logged and success stands; otherwise the request fails.
                    foreach (var kvp in request.SfuSocketIds.ToList())
                    {
                        if (socketResponseInfo.SocketIds.TryGetValue(kvp.Key, out var socketId))
                        {
                            kvp.Value.SfuSocketId = socketId;
                        }
                        else if (kvp.Value.ConnectedAsFarend)
                        {
                            // A missing SFU socket for the far-end leg does not fail the conference.
                            _logService.Warn($"Failed to obtain SFU socket id for far-end appearance {kvp.Key} ");
                        }
                        else
                        {
                            request.SocketResultSucceed = false;
                            _logService.Error($"Failed to obtain SFU socket id for appearance {kvp.Key} ");

                            // Stops at the first leg that lacks a socket id, so later legs are
                            // neither checked nor given ids.
                            break;
                        }
                    }

                    // A conference id that is already set, as when joining, is kept; the server's
                    // MeetingId is used only when the request has none.
                    if (string.IsNullOrEmpty(request.ConferenceId))
                    {
                        if (string.IsNullOrEmpty(socketResponseInfo.MeetingId))
                        {
                            request.SocketResultSucceed = false;
                            _logService.Error("Failed to retrieve conference ID info from server");
                        }
                        else
                        {
                            request.ConferenceId = socketResponseInfo.MeetingId;
                        }
                    }
                }
                else
                {
                    request.SocketResultSucceed = false;
                    _logService.Error("Empty SFU data returned from server.");
                }
            }
            else
            {
                request.SocketResultSucceed = false;
                // The response's status message is logged here, unlike in the supervised path.
                _logService.Error($"Failure occurred during requesting SFU sockets. {response.StatusMsg}");
            }

            if (!request.SocketResultSucceed)
            {
                request.SocketResultFailureReason = "Unable to complete conference. Please try again.";
            }
            _logService.Info($"Requesting unsupervised conference {request.LegTwoModel.C9RefNum} - {request.ConferenceAction}");

            // ShouldSplitAllExisting is set only when the REST call returned status 404. On
            // failure, each leg in result.ToSplit gets its own split request after the warning is
            // shown.
            _buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtUnsupervisedInstantMessageSendResult>(new CdtUnsupervisedConfInstantMessageSendRequest(request, CloudDialToneInvokeMode.CompleteConference, invokeSource, null)
            {
                ShouldSplitAllExisting = response.Status == 404,
                ExecuteResult = (result) =>
                {
                    if (result.Succeed)
                    {
                        // As in the supervised path, the SFU request is queued before the
                        // unsupervised conference message is sent on the gateway queue.
                        _gatewayService.RunOnGatewayQueue((g) =>
                        {
                            if (request.SfuMode != SfuMode.None)
                            {
                                _buttonStore.Value.AddSfuRequest(request, _taskFactory, (r) =>
                                {
                                    ProcessCompleteUnsupervisedConferenceResponse(r as CdtCompleteConferenceTransferRequest);
                                });
                            }
                            _cdtInstantMessageService.RequestUnsupervisedConference(request);
                        });
                    }
                    else
                    {
                        _notificationService.Publish(result.FailureReason, NotificationLevel.Warning);
                        foreach (ICdtExtensionAppearanceModel leg in result.ToSplit)
                        {
                            _cdtInstantMessageService.RequestSplitUnsupervisedConferenceLeg(leg);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Needs no SFU or REST step. Leg one's transfer hold timer is stopped before the request
        /// is built, and both connections are looked up by C9RefNum. If there is no leg one,
        /// LegOneModel is null and the lookup receives a null reference number.
        /// </summary>
        public void CompleteTransfer(ICdtExtensionAppearanceModel leg2ToJoin, InvokeSource invokeSource)
        {
            // The as-cast gives null when leg one's underlying item is not an
            // ICdtExtensionAppearanceModel, and the next line then skips the timer stop.
            var legOne = GetCloudDialToneLeg1()?.Underlying as ICdtExtensionAppearanceModel;
            legOne?.StopTransferHoldTimer(true);

            var request = new CdtCompleteConferenceTransferRequest
            {
                LegOneModel = legOne,
                LegTwoModel = leg2ToJoin,
                LegOneConnection = _connectionStore.Match<CloudDialToneConnection>(legOne?.C9RefNum),
                LegTwoConnection = _connectionStore.Match<CloudDialToneConnection>(leg2ToJoin.C9RefNum),
                ConferenceAction = CdtInstantMessageService.CdtConferenceAction.Start
            };

            _logService.Info($"Requesting transfer {leg2ToJoin.C9RefNum} - {request.ConferenceAction}");
            _buttonStore.Value.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtConfTransferRequestResult>(new CdtConfTransferRequestRequest(request, invokeMode: CloudDialToneInvokeMode.CompleteTransfer, targetDevice: null, invokeSource: invokeSource)
            {
                ExecuteResult = (transferResult) =>
                {
                    if (transferResult.Succeed)
                    {
                        // Leg two counts as ringing when it is IRing, GRing or Initiated. In that
                        // case RequestTransfer receives false; in any other state it receives
                        // true. A failed transfer shows no notification.
                        bool ringingLeg2 = leg2ToJoin.State.IsIRing  ||
                                           leg2ToJoin.State.IsGRing  ||
                                           leg2ToJoin.State.IsInitiated;

                        _cdtInstantMessageService.RequestTransfer(request, !ringingLeg2);
                        _notificationService.Publish("Transfer Complete.", NotificationLevel.Success);
                    }
                }
            });
        }

        /// <summary>
        /// Checks the item's type in a fixed order and returns after the first match, so an item
        /// leads to at most one DisconnectCall request. An item that matches none of the types is
        /// ignored.
        /// </summary>
        public void Release(ICallWellItem item, InvokeSource invokeSource)
        {
            if (item is CdtRequestCallWellItem cdtRequestCallWellItem)
            {
                // A pending request item is released by its request id and carries no appearance.
                ButtonStore.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtLaConnectionResponseResult>(new CdtLaConnectionResponseRequest(
                    cdtRequestCallWellItem.Request.RequestId, null,
                    CloudDialToneInvokeMode.DisconnectCall, null, invokeSource));
                return;
            }

            if (item is CdtTransferConferenceLeg1CallWellItem transferConferenceLeg1CallWellItem)
            {
                // The leg-one item disconnects Leg1Call, while the transfer/conference item below
                // disconnects Leg2Call.
                ButtonStore.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(new CdtActionRequest(transferConferenceLeg1CallWellItem.Leg1Call,
                    CloudDialToneInvokeMode.DisconnectCall, null, invokeSource));
                return;
            }

            if (item is CdtTransferConferenceCallWellItem callWellItem)
            {
                ButtonStore.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(new CdtActionRequest(callWellItem.Leg2Call,
                    CloudDialToneInvokeMode.DisconnectCall, null, invokeSource));
                return;
            }

            if (item is CloudDialToneCallWellItem cloudDialToneCallWellItem)
            {
                ButtonStore.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(new CdtActionRequest(cloudDialToneCallWellItem.LineAppearance,
                    CloudDialToneInvokeMode.DisconnectCall, null, invokeSource));
                return;
            }

            if (item is CloudDialToneUnsupervisedConferenceCallWellItem unsupervisedConfCallWellItem)
            {
                ButtonStore.OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtActionResult>(new CdtActionRequest(unsupervisedConfCallWellItem.LineAppearance,
                    CloudDialToneInvokeMode.DisconnectCall, null, invokeSource));
            }
        }

        /// <summary>
        /// Does nothing when the appearance, its gateway session or the socket id is null. Each
        /// empty group from GetCdtToneGroups becomes a one-second pause. Each other group is sent
        /// as soon as it is reached, so the pauses set the timing between groups.
        /// </summary>
        public async Task SendTone(ICdtExtensionAppearanceModel appearance, string digits)
        {
            var gatewaySocketId = appearance?.GatewaySession?.SocketId;
            if (gatewaySocketId != null)
            {
                foreach (var group in digits.GetCdtToneGroups())
                {
                    if (group == string.Empty)
                    {
                        await _taskFactory.Delay(TimeSpan.FromSeconds(1d));
                    }
                    else
                    {
                        // The digits argument maps * to 10 and # to 11. For example, the group
                        // "1*#" becomes "11011", while the JSON body still carries the unchanged
                        // group.
                        var dtmfs = group.Replace("*", "10").Replace("#", "11");
                        // Uses plain camel-casing with no indentation. The body names the
                        // appearance by C9RefNum.
                        var post = JsonConvert.SerializeObject(new SendDtmfDigits(appearance.C9RefNum, group),
                            new JsonSerializerSettings { ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() }, Formatting = Formatting.None });
                        _gatewayService.SendDigits(appearance.C9RefNum, gatewaySocketId, post, appearance.AudioDeviceType, dtmfs);
                    }
                }
            }
        }

        #region Properties

        /// <summary>
        /// SetProperty returns true only when the value changes, so the services are updated and
        /// the event is published once per transition. A repeated assignment of the same value does
        /// nothing.
        /// </summary>
        public bool IsRegistered
        {
            get { return _isRegistered; }
            private set
            {
                if (SetProperty(ref _isRegistered, value))
                {
                    _cloudHubService.UpdateCdtRegistration(_isRegistered);
                    _buttonBoardService.UpdateCdtRegistration(_isRegistered);
                    EventAggregator.GetEvent<AnyRegistrationComplete>().Publish(value);
                    if (value)
                    {
                        // On registration the divert icon is shown when any provisioned extension
                        // has divert set. Unregistering leaves the icon as it was.
                        UseCdtDivertIcon = Extensions.Any(d => d.DivertStatus && d.IsProvisioned);
                    }
                }
            }
        }

        /// <summary>
        /// Status is recomputed only when the count changes. A count above the provisioned total is
        /// not equal to it, so it also gives Partial; for example, 4 registered with 3 provisioned.
        /// </summary>
        public int RegisterCount
        {
            get { return _registerCount; }
            set
            {
                // Status follows the count: with 3 provisioned extensions, 3 registered gives
                // Online, 1 gives Partial, and 0 gives Offline; with none provisioned, 0 gives
                // AllUnassigned.
                if (SetProperty(ref _registerCount, value))
                {
                    // Only provisioned extensions count toward the total, so a registered count
                    // equal to that number means Online.
                    int provisionedExtensionCount = Extensions.Count(ext => ext.IsProvisioned);
                    if (_registerCount > 0)
                    {
                        RegistrationStatus = _registerCount == provisionedExtensionCount
                            ? CdtRegistrationStatus.Online
                            : CdtRegistrationStatus.Partial;
                    }
                    else
                    {
                        RegistrationStatus = provisionedExtensionCount == 0
                            ? CdtRegistrationStatus.AllUnassigned
                            : CdtRegistrationStatus.Offline;
                    }
                }
            }
        }

        /// <summary>
        /// Set only through RegisterCount. SetProperty raises a change notification only when the
        /// new status differs from the current one.
        /// </summary>
        public CdtRegistrationStatus RegistrationStatus
        {
            get { return _registrationStatus; }
            private set
            {
                SetProperty(ref _registrationStatus, value);
            }
        }

        #endregion
    }
}
