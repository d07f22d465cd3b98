/*
 * Drives the hold, conference, transfer, split and far-end-mute actions for cloud dial tone
 * appearances, and tracks CDT registration state. Most actions build a request and pass it to the
 * button store's OnConnectionStrategyInvoke. Its ExecuteResult callback then sends the gateway
 * dial or instant message if the strategy reports a usable result. Before the strategy runs,
 * conference completion asks the REST service for SFU socket ids and records the outcome on the
 * request instead of stopping. Registration is summed up by RegisterCount, which sets
 * RegistrationStatus, and by IsRegistered, which tells the cloud hub, button board and Outlook
 * search when it changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MineTra.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Gateway.CdtJson;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using C9ButtonBoard.Contracts;
using QuabeVia.Components.ButtonBoard;
using QuabeVia.Components.Cdt.Events;
using QuabeVia.Components.ClickToDial;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.Extensions;
using QuabeVia.Components.ExtensionAppearances;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Prism.Events;
using Prism.Mvvm;

namespace QuabeVia.Components.Cdt
{
    public partial class CdtManager : BindableBase, ICdtManager,
        ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>, IRegistrable
    {
        /// <summary>
        /// Copies the user's remember-device-on-held-calls preference onto the button, then lets
        /// the connection strategy decide. A hold-on dial goes to the gateway only when the result
        /// names a connection, and it uses that connection's device with the button's own reference
        /// number, privacy and mute state.
        /// </summary>
        public void TransferHold(ICdtExtensionAppearanceModel button, InvokeSource invokeSource, bool fromCloudHub = false)
        {
            button.ShouldRememberDevice = _userPreferenceCacheService.General.RememberDeviceOnHeldCalls;
            _buttonStore.Value.OnConnectionStrategyInvoke(new CdtActionRequest(button,
                CloudDialToneInvokeMode.TransferHoldRequest, button.AudioDeviceType, invokeSource, false, fromCloudHub)
            {
                ExecuteResult = actionResult =>
                {
                    // A null ToConnect means the strategy picked no connection, so no dial is
                    // sent.
                    if (!(actionResult.ToConnect is null))
                    {
                        _gatewayService.CloudDialToneDial(button.C9RefNum, string.Empty, true, button.Privacy,
                            HoldTypeEnum.HoldOn, actionResult.ToConnect.Device, button.IsMuted);
                    }
                }
            });
        }

        /// <summary>
        /// Works like TransferHold but uses ConferenceHoldRequest and sends ConferenceHoldOn. It
        /// dials once for each connection and appearance pair that OnConnectionAndChildren
        /// supplies, not just once for the button.
        /// </summary>
        public void ConferenceHold(ICdtExtensionAppearanceModel button, InvokeSource invokeSource,
            bool fromCloudHub = false)
        {
            button.ShouldRememberDevice = _userPreferenceCacheService.General.RememberDeviceOnHeldCalls;
            _buttonStore.Value.OnConnectionStrategyInvoke(new CdtActionRequest(button,
                CloudDialToneInvokeMode.ConfHoldRequest, button.AudioDeviceType, 
                invokeSource, false, fromCloudHub)
            {
                ExecuteResult = actionResult =>
                {
                    if (!(actionResult.ToConnect is null))
                    {
                        _logService.Info("Calling Conference Hold C9RefNum=" + button.C9RefNum);
                        OnConnectionAndChildren(actionResult.ToConnect, (conn, la) =>
                        {
                            // Each dial uses that appearance's reference number, privacy and mute
                            // state, and the device of the connection passed with it.
                            _gatewayService.CloudDialToneDial(la.C9RefNum, string.Empty, true, la.Privacy,
                                HoldTypeEnum.ConferenceHoldOn, conn.Device, la.IsMuted);
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Gets the leg parameters from the button store and returns silently unless they form a
        /// conference request. For SFU modes it first fetches socket ids over REST. A failed fetch
        /// only sets SocketResultSucceed and SocketResultFailureReason on the request, and the
        /// strategy is still invoked afterwards.
        /// </summary>
        public async Task CompleteConference(ICdtExtensionAppearanceModel leg2ToJoin, InvokeSource invokeSource)
        {
            var requestParameter = await _buttonStore.Value
                .GetRequestParameterForCompleteConference(leg2ToJoin);
            if (!(requestParameter is CdtCompleteConferenceTransferRequest request))
            {
                return;
            }

            // NotSfu requests skip the REST call and go straight to the strategy.
            if (request.SfuMode == SfuMode.CreateSfu || request.SfuMode == SfuMode.JoinSfu)
            {
                var queryParams = new Dictionary<string, string>
                {
                    {"cmd", "conference"},
                    {"action", "sfu"}
                };
                // Joining names the conference already held by leg one's connection; creating
                // sends no id so the server can assign one.
                if (request.SfuMode == SfuMode.JoinSfu)
                {
                    queryParams["conferenceId"] = request.LegOneConnection.ConferenceId;
                }

                // The body lists one participant per key in SfuSocketIds, serialized with
                // camelCase property names.
                var participants = new ParticipantsDto();
                foreach (var keyValuePair in request.SfuSocketIds)
                {
                    participants.Participants.Add(new C9Ref(keyValuePair.Key));
                }

                var jsonString = JsonConvert.SerializeObject(participants,
                        new JsonSerializerSettings
                            {ContractResolver = new DefaultContractResolver {NamingStrategy = new CamelCaseNamingStrategy()}});
                StatusResponse<SocketResponseInfo> response;
                // Create uses POST and join uses PATCH, with the same query and body.
                if (request.SfuMode == SfuMode.CreateSfu)
                {
                    response = await _restCallService.PostAsync<SocketResponseInfo>(queryParams,
                        "Failed to obtain CONF SFU info", jsonString);
                }
                else
                {
                    response = await _restCallService.PatchAsync<SocketResponseInfo>(queryParams,
                        "Failed to obtain CONF SFU info", jsonString);
                }
                if (response.IsSuccessStatusCode)
                {
                    if (response.Data != null && response.Data.Any())
                    {
                        // Only the first returned entry is read.
                        var socketIdResponse = response.Data.First();
                        foreach (var kvp in socketIdResponse.SocketIds)
                        {
                            // Each returned key is matched to a requested key by equality; a key
                            // the request doesn't hold is logged as an error.
                            var matchedKey = request.SfuSocketIds.Keys.FirstOrDefault(k => k == kvp.Key);
                            if (matchedKey != null)
                            {
                                request.SfuSocketIds[matchedKey].SfuSocketId = kvp.Value;
                            }
                            else
                            {
                                request.SocketResultSucceed = false;
                                _logService.Error("Failed to retrieve conference SFU info from server");
                            }
                        }

                        // Success means every requested entry now has a non-empty socket id.
                        // Example: keys A and B are requested and the server returns only A, so B
                        // stays empty and the result is false.
                        request.SocketResultSucceed =
                            request.SfuSocketIds.Values.All(v => !string.IsNullOrEmpty(v.SfuSocketId));
                        if (!request.SocketResultSucceed)
                        {
                            _logService.Error("Incomplete SFU data returned from server.");
                        }

                        // A missing conference id also counts as failure, even when all socket ids
                        // arrived.
                        if (string.IsNullOrEmpty(socketIdResponse.ConferenceId))
                        {
                            request.SocketResultSucceed = false;
                            _logService.Error("Failed to retrieve conference ID info from server");
                        }

                        // The id is copied even when empty, so later steps see whatever the server
                        // returned.
                        request.ConferenceId = socketIdResponse.ConferenceId;
                    }
                    else
                    {
                        request.SocketResultSucceed = false;
                        _logService.Error("Empty SFU data returned from server.");
                    }
                }
                else
                {
                    // A non-success status fails the request without logging here.
                    request.SocketResultSucceed = false;
                }
                if (!request.SocketResultSucceed)
                {
                    // The strategy and later handlers can show this reason to the user.
                    request.SocketResultFailureReason = "Unable to complete conference. Please try again.";
                }
            }

            _logService.Info($"Requesting conference {request.LegTwoModel.C9RefNum} - {request.ConferenceAction}");
            _buttonStore.Value.OnConnectionStrategyInvoke(new CdtConfTransferRequestRequest(request,
                    CloudDialToneInvokeMode.CompleteConference, invokeSource: invokeSource)
            {
                ExecuteResult = result =>
                {
                    if (result.Succeed)
                    {
                        // On success the legs are linked both ways: leg one lists leg two, and leg
                        // two points back at leg one.
                        request.LegOneModel.ConferenceLegTwos.Add(request.LegTwoModel);
                        request.LegTwoModel.ConferenceLegOne = request.LegOneModel;
                        // For SFU requests the button store registers the request with
                        // ProcessCompleteSfuConferenceResponse as its callback, on the gateway
                        // queue, before the conference message is sent.
                        _gatewayService.RunOnGatewayQueue(_ =>
                        {
                            if (request.SfuMode != SfuMode.NotSfu)
                            {
                                _buttonStore.Value.AddSfuRequest(request, _taskFactory,
                                    r => ProcessCompleteSfuConferenceResponse(r as CdtCompleteConferenceTransferRequest));
                            }

                            _cdtInstantMessageService.RequestConference(request);
                        });
                    }
                    else
                    {
                        // On failure the strategy's reason is shown as an error notification, and
                        // the legs are not linked.
                        _notificationService.Publish(result.FailureReason, NotificationLevel.Error);
                    }
                }
            });
        }

        /// <summary>
        /// The unsupervised variant uses the meeting endpoint. A missing or wrong request parameter
        /// is reported to the user instead of being ignored. The REST call is made whatever the
        /// SfuMode: CreateSfu posts and every other mode patches.
        /// </summary>
        public async Task CompleteUnsupervisedConference(ICdtExtensionAppearanceModel leg2ToJoin, 
            InvokeSource invokeSource)
        {
            var requestParameter = await _buttonStore.Value
                .GetRequestParameterForCompleteUnsupervisedConference(leg2ToJoin);
            if (!(requestParameter is CdtCompleteConferenceTransferRequest request))
            {
                _notificationService.Publish("Unable to complete conference. Please try again.", NotificationLevel.Error);
                return;
            }    

            var queryParams = new Dictionary<string, string>
            {
                {"cmd", "meeting"},
                {"action", "sfu"}
            };
            if (request.SfuMode == SfuMode.JoinSfu)
            {
                // The meeting id is escaped because it goes into the query string, and op=add adds
                // the listed participants to the existing meeting.
                queryParams["meetingId"] = Uri.EscapeDataString(request.ConferenceId);
                queryParams["op"] = "add";
            }
            var participants = new ParticipantsDto();
            foreach (var keyValuePair in request.SfuSocketIds)
            {
                participants.Participants.Add(new C9Ref(keyValuePair.Key));
            }

            var jsonString = JsonConvert.SerializeObject(participants,
                    new JsonSerializerSettings
                        {ContractResolver = new DefaultContractResolver {NamingStrategy = new CamelCaseNamingStrategy()}});
            
            StatusResponse<UnsupervisedSocketResponseInfo> response;
            if (request.SfuMode == SfuMode.CreateSfu)
            {
                response = await _restCallService.PostAsync<UnsupervisedSocketResponseInfo>(queryParams,
                    "Failed to obtain CONF SFU info", jsonString);
            }
            else
            {
                response = await _restCallService.PatchAsync<UnsupervisedSocketResponseInfo>(queryParams,
                    "Failed to add new appearance to CONF SFU", jsonString);
            }

            // Starts as success; only the explicit failure branches below clear it.
            request.SocketResultSucceed = true;
            if (response.IsSuccessStatusCode)
            {
                if (response.Data != null && response.Data.Any())
                {
                    var socketIdResponse = response.Data.First();

                    // Iterates a snapshot of the entries. A missing id is only a warning for a
                    // far-end entry; for any other entry it fails the request and stops, leaving
                    // later entries unassigned. Example: A has an id, far-end B has none and C has
                    // none, so A is set, B is warned about and C fails.
                    foreach (var kvp in request.SfuSocketIds.ToList())
                    {
                        if (socketIdResponse.SocketIds.TryGetValue(kvp.Key, out var socketId))
                        {
                            kvp.Value.SfuSocketId = socketId;
                        }
                        else if (kvp.Value.ConnectedAsFarend)
                        {
                            _logService.Warn($"Failed to obtain SFU socket id for far-end appearance {kvp.Key} ");
                        }
                        else
                        {
                            request.SocketResultSucceed = false;
                            _logService.Error($"Failed to obtain SFU socket id for appearance {kvp.Key} ");
                            break;
                        }
                    }

                    // The server's meeting id is used only when the request had none, as in
                    // CreateSfu; a JoinSfu request keeps its own id.
                    if (string.IsNullOrEmpty(request.ConferenceId))
                    {
                        if (string.IsNullOrEmpty(socketIdResponse.MeetingId))
                        {
                            request.SocketResultSucceed = false;
                            _logService.Error("Failed to retrieve conference ID info from server");
                        }
                        else
                        {
                            request.ConferenceId = socketIdResponse.MeetingId;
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
                // The status message from the REST response is logged for diagnosis.
                _logService.Error("Failure occurred during requesting SFU sockets. " + response.StatusMsg);
            }

            if (!request.SocketResultSucceed)
            {
                request.SocketResultFailureReason = "Unable to complete conference. Please try again.";
            }

            _logService.Info($"Requesting unsupervised conference {request.LegTwoModel.C9RefNum} - {request.ConferenceAction}");
            _buttonStore.Value.OnConnectionStrategyInvoke(new CdtUnsupervisedConfInstantMessageSendRequest(request,
                CloudDialToneInvokeMode.CompleteConference, invokeSource)
            {
                ShouldSplitAllExisting = response.Status == 404,
                ExecuteResult = result =>
                {
                    if (result.Succeed)
                    {
                        _gatewayService.RunOnGatewayQueue(_ =>
                        {
                            if (request.SfuMode != SfuMode.NotSfu)
                            {
                                _buttonStore.Value.AddSfuRequest(request, _taskFactory,
                                    r => ProcessCompleteUnsupervisedConferenceResponse(r as CdtCompleteConferenceTransferRequest));
                            }

                            _cdtInstantMessageService.RequestUnsupervisedConference(request);
                        });
                    }
                    else
                    {
                        _notificationService.Publish(result.FailureReason, NotificationLevel.Error);
                        // On failure, each connection the strategy marked in ToSplit gets its own
                        // split message.
                        foreach (var conn in result.ToSplit)
                        {
                            _cdtInstantMessageService.RequestSplitUnsupervisedConferenceLeg(conn);
                        }
                    }
                }
            });
        }
        
        /// <summary>
        /// Builds the transfer request directly, taking leg one from the button store and stopping
        /// its transfer-hold timer. If leg one isn't an extension appearance, LegOneModel is null
        /// and Match is called with a null reference number.
        /// </summary>
        public void CompleteTransfer(ICdtExtensionAppearanceModel leg2ToJoin, InvokeSource invokeSource)
        {
            var leg1 = _buttonStore.Value.GetCloudDialToneLeg1().Underlying as ICdtExtensionAppearanceModel;
            leg1?.StopTransferHoldTimer(true);
            var request = new CdtCompleteConferenceTransferRequest
            {
                LegOneModel = leg1,
                LegTwoModel = leg2ToJoin,
                LegOneConnection = _connectionStore.Match<CloudDialToneConnection>(leg1?.C9RefNum),
                LegTwoConnection = _connectionStore.Match<CloudDialToneConnection>(leg2ToJoin.C9RefNum),
                ConferenceAction = CdtInstantMessageService.CdtConferenceAction.Start
            };
            _logService.Info($"Requesting transfer {leg2ToJoin.C9RefNum} - {request.ConferenceAction}");
            _buttonStore.Value.OnConnectionStrategyInvoke(new CdtConfTransferRequestRequest(request,
                CloudDialToneInvokeMode.CompleteTransfer, invokeSource:invokeSource)
            {
                ExecuteResult = transferResult =>
                {
                    if (transferResult.Succeed)
                    {
                        // Leg two counts as waiting when it is neither ringing (IRing or GRing)
                        // nor initiated.
                        var isWaiting = !leg2ToJoin.State.IsIRing && !leg2ToJoin.State.IsGRing &&
                                        !leg2ToJoin.State.IsInitiated;
                        _cdtInstantMessageService.RequestTransfer(request, isWaiting);
                        // A success notice appears only when the strategy succeeds; failure
                        // produces no notification here.
                        _notificationService.Publish("Transfer Complete.", NotificationLevel.Success);
                    }
                }
            });
        }

        /// <summary>
        /// Does nothing when the appearance has no gateway socket. Otherwise it sends each tone
        /// group in order to the gateway.
        /// </summary>
        public async Task SendTone(ICdtExtensionAppearanceModel appearance, string digits)
        {
            var gatewaySocketId = appearance?.GatewaySession?.SocketId;
            if (gatewaySocketId != null)
            {
                var digitGroups = digits.GetCdtToneGroups();
                foreach (var digitGroup in digitGroups)
                {
                    // An empty group acts as a one-second pause between sends.
                    if (digitGroup == string.Empty)
                    {
                        await _taskFactory.Delay(TimeSpan.FromSeconds(1));
                        continue;
                    }

                    // Star and hash become 10 and 11 for the gateway's digit argument. Example:
                    // "1*#" becomes "11011". The JSON body keeps the original digits.
                    var msSpecificDigitGroup = digitGroup.Replace("*", "10").Replace("#", "11");
                    var toneDto = new SendDtmfDigits(appearance.C9RefNum, digitGroup);
                    var jsonTone = JsonConvert.SerializeObject(toneDto,
                        new JsonSerializerSettings
                        {
                            ContractResolver =
                                new DefaultContractResolver {NamingStrategy = new CamelCaseNamingStrategy()},
                            Formatting = Formatting.None
                        });
                    _gatewayService.SendDigits(appearance.C9RefNum, gatewaySocketId, jsonTone,
                        appearance.AudioDeviceType, msSpecificDigitGroup);
                }
            }
        }

        /// <summary>
        /// Notifies the cloud hub, button board and Outlook search only when the value actually
        /// changes. On becoming registered, the divert icon is recalculated from whether any
        /// extension has diversion on.
        /// </summary>
        public bool IsRegistered
        {
            get => _isRegistered;
            private set
            {
                if (SetProperty(ref _isRegistered, value))
                {
                    // Notify other components
                    _cloudHubService.UpdateCdtRegistration(_isRegistered);
                    _buttonBoardService.UpdateCdtRegistration(_isRegistered);
                    _outlookService.SetupOutlookSearch(value);

                    if (value)
                    {
                            UseCdtDivertIcon = Extensions.Any(d => d.DivertStatus);
                    }
                }
            }
        }

        /// <summary>
        /// Compares the count with the number of provisioned extensions. Example with 3
        /// provisioned: 3 gives Registered and 2 gives Suspended. At 0 the status is Unregistered
        /// if none are provisioned and Unknown if 3 are.
        /// </summary>
        public int RegisterCount
        {
            get => _registerCount;
            set
            {
                if (SetProperty(ref _registerCount, value))
                {
                    var c = Extensions.Count(ext => ext.IsProvisioned);
                    if (_registerCount > 0)
                    {
                        RegistrationStatus = _registerCount == c ? CdtRegistrationStatus.Registered : CdtRegistrationStatus.Suspended;
                        return;
                    }
                    
                    RegistrationStatus = c == 0 ? CdtRegistrationStatus.Unregistered : CdtRegistrationStatus.Unknown;
                }
                
            }
        }

        /// <summary>
        /// Set only from inside this class, as RegisterCount does.
        /// </summary>
        public CdtRegistrationStatus RegistrationStatus
        {
            get => _registrationStatus;
            private set => SetProperty(ref _registrationStatus, value);
        }

        /// <summary>
        /// Gets split parameters from the button store and returns when there are none. The split
        /// message is sent on the gateway queue, chosen by ConferenceAction.
        /// </summary>
        public async Task SplitLeg(ICdtExtensionAppearanceModel appearance, InvokeSource invokeSource)
        {
            var requestParameter = await _buttonStore.Value
                .GetRequestParameterForConferenceSplit(appearance);
            var request = (CdtConferenceSplitRequest)requestParameter;
            if (request == null)
            {
                return;
            }

            _gatewayService.RunOnGatewayQueue(e =>
            {
                // Disconnect splits a single leg by its model, while DisconnectSfu passes the
                // whole request; any other action is only logged.
                switch (request.ConferenceAction)
                {
                    case CdtInstantMessageService.CdtConferenceAction.Disconnect:
                        _cdtInstantMessageService.RequestSplitConferenceLeg(request.LegTwoModel);
                        break;
                    case CdtInstantMessageService.CdtConferenceAction.DisconnectSfu:
                        _cdtInstantMessageService.DisconnectSfu(request);
                        break;
                    default:
                        _logService.Error("Unsupported CdtConferenceAction for ConferenceSplit");
                        break;
                }
            });
        }

        /// <summary>
        /// Records a KPI entry and queues the split message directly, without going through the
        /// connection strategy.
        /// </summary>
        public void SplitUnsupervisedLeg(ICdtExtensionAppearanceModel appearance, InvokeSource invokeSource)
        {
            _logService.Kpi($"CDT Participant Removed via {invokeSource}");
            _gatewayService.RunOnGatewayQueue(e =>
            {
                _cdtInstantMessageService.RequestSplitUnsupervisedConferenceLeg(appearance);
            });
        }

        /// <summary>
        /// Once the strategy reports a result, a DELETE for the meeting is issued whether or not
        /// the result succeeded. It uses the appearance's last known conference id, or an empty
        /// string when there is none.
        /// </summary>
        public void EndUnsupervisedConference(InvokeSource invokeSource, ICdtExtensionAppearanceModel appearance)
        {
            _logService.Kpi($"End Conference for All invoked via {invokeSource}");
            _buttonStore.Value.OnConnectionStrategyInvoke(new CdtActionRequest(appearance,
                CloudDialToneInvokeMode.EndConference, invokeSource:invokeSource)
            {
                ExecuteResult = result =>
                {
                    var queryParams = new Dictionary<string, string>
                    {
                        {"cmd", "meeting"},
                        {"action", "sfu"},
                        {"meetingId", appearance.LastKnownConferenceId ?? ""}
                    };
                    _restCallService.DeleteAsync(queryParams);
                }
            });
        }

        /// <summary>
        /// The local flag is set first for every appearance. A request is sent only for the two
        /// supervisor state machines, and any other state machine changes just the local flag.
        /// </summary>
        public void ToggleConferenceFarEndMute(ICdtExtensionAppearanceModel appearance, bool mute, InvokeSource invokeSource)
        {
            appearance.IsFarendMuted = mute;

            // The leg-one supervisor is its own leg one in the request.
            if (appearance.StateMachine == CloudDialToneStateMachine.Leg1Supervisor)
            {
                var request = new CdtConferenceChangeRequest
                {
                    LegOneModel = appearance,
                    LegToChangeModel = appearance,
                    ConferenceAction = mute
                        ? CdtInstantMessageService.CdtConferenceAction.FarEndMute
                        : CdtInstantMessageService.CdtConferenceAction.FarEndUnmute
                };
                _logService.Info($"Requesting mute {appearance.C9RefNum} - {request.ConferenceAction}");
                _cdtInstantMessageService.RequestConferenceChange(request);
            }
            else if (appearance.StateMachine == CloudDialToneStateMachine.Leg2Supervisor)
            {
                // A leg-two supervisor names its linked ConferenceLegOne as leg one.
                var request = new CdtConferenceChangeRequest
                {
                    LegOneModel =  appearance.ConferenceLegOne,
                    LegToChangeModel = appearance,
                    ConferenceAction = mute
                        ? CdtInstantMessageService.CdtConferenceAction.FarEndMute
                        : CdtInstantMessageService.CdtConferenceAction.FarEndUnmute
                };
                _logService.Info($"Requesting mute {appearance.C9RefNum} - {request.ConferenceAction}");
                _cdtInstantMessageService.RequestConferenceChange(request);
            }
        }

        /// <summary>
        /// Acts only on unsupervised appearances. The request carries no leg one, and the local
        /// IsFarendMuted flag is not changed here.
        /// </summary>
        public void ToggleUnsupervisedConferenceFarEndMute(ICdtExtensionAppearanceModel appearance, bool mute, InvokeSource invokeSource)
        {
            if (appearance.StateMachine == CloudDialToneStateMachine.Unsupervised)
            {
                _logService.Kpi($"CDT Participant {(mute ? "Muted" : "Un-muted")} via {invokeSource}");
                var request = new CdtConferenceChangeRequest
                {
                    LegToChangeModel = appearance,
                    ConferenceAction = mute
                        ? CdtInstantMessageService.CdtConferenceAction.FarEndMute
                        : CdtInstantMessageService.CdtConferenceAction.FarEndUnmute
                };
                _logService.Info($"Requesting mute {appearance.C9RefNum} - {request.ConferenceAction}");
                _cdtInstantMessageService.RequestConferenceChange(request);
            }
        }

        /// <summary>
        /// Searches appearances across every extension and returns the first that is all-busy on
        /// the given device, or null when none matches.
        /// </summary>
        public ICdtExtensionAppearanceModel GetActiveConnectionForDevice(AudioDeviceTarget deviceTarget)
        {
            return Extensions.SelectMany(e=>e.Appearances)
                .FirstOrDefault(a =>
                    a.State.IsAllBusy && a.AudioDeviceType == deviceTarget);
        }
    }
}
