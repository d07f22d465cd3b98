/*
 * Completes an SFU conference when its response arrives. Execute looks up leg one and leg two in
 * the store, then checks in order that leg one still carries the same conference request id and
 * that its connections still match those recorded in the original request. Failing either check
 * marks the result invalid. A reject or fail response releases leg one and asks for leg two to be
 * decoupled. FinalizeSfu assigns SFU info to non-SFU connections, re-creates leg one as SelectLine
 * and decides whether leg two is resumed or switched to another device.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9Logging.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using System.Linq;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using DrameNix.Contracts;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtSfuConferenceResponseStrategy : ConnectionStrategyBase<CdtSfuConferenceResponseRequest, CdtSfuConferenceResponseResult>
    {
        private readonly ILogService _logService;
        private readonly IConnectionStore _connectionStore;

        public CdtSfuConferenceResponseStrategy(ILogService logService, IConnectionStore connectionStore, IUserPreferenceCacheService userPreferenceCacheService, IAudioDeviceManager audioDeviceManager) : base(audioDeviceManager)
        {
            _logService = logService;
            _connectionStore = connectionStore;
        }

        public override CdtSfuConferenceResponseResult Execute(CdtSfuConferenceResponseRequest request)
        {
            var result = new CdtSfuConferenceResponseResult
            {
                Outcome = ConnectionResultOutcome.Success,
                RequestValid = true,
                OriginalRequest = request.OriginalRequest
            };

            var toUpdate = _connectionStore.Match<ICloudDialToneConnection>(request.OriginalRequest.LegOneConnection.Id);
            var toConnectWith = _connectionStore.Match<ICloudDialToneConnection>(request.OriginalRequest.LegTwoConnection.Id);

            // The legs recorded in the original request are compared with what the store now holds
            // for leg one.
            var createdConnections = GetAllAndMergeToList(request.OriginalRequest.LegOneConnection, request.OriginalRequest.LegTwoConnection).ToList();
            var connections = GetAllAndMergeToList(toUpdate).ToList();
            var sameLegs = AreConnectionsSame(createdConnections, connections);


            // A leg one that is missing or has no transfer request yields null here, which counts
            // as expired unless the original id is also null.
            if (toUpdate?.ConfTransferRequest?.RequestId != request.OriginalRequest.RequestId)
            {
                _logService.Warn("Conference " + request.OriginalRequest.ConferenceId + " expired");
                result.RequestValid = false;
            }
            else if (!sameLegs)
            {
                // Leg one is released only if it still exists; in either case the request is
                // invalid.
                if (toUpdate != null)
                {
                    _connectionStore.RemoveConnection(toUpdate);
                    result.ToRelease.Add(toUpdate);
                    result.ShouldDecoupleLeg2 = true;
                    result.FailureReason = "Unable to complete Conference. One or more calls have been modified whilst joining conference";
                }
                result.RequestValid = false;
            }
            else if (request.InvokeMode == CloudDialToneInvokeMode.FinalizeSfuReject || request.InvokeMode == CloudDialToneInvokeMode.FinalizeSfuFail)
            {
                _connectionStore.RemoveConnection(toUpdate);
                result.ToRelease.Add(toUpdate);
                result.FailureReason = "Unable to complete Conference. Please try again";
                result.ShouldDecoupleLeg2 = true;
            }
            else if (request.InvokeMode == CloudDialToneInvokeMode.FinalizeSfu)
            {
                // Only connections not yet on the SFU get info. Each takes its socket id from
                // SfuSocketIds by connection id.
                foreach (var connection in connections.Where(c => !c.IsSfu))
                {
                    var socketId = request.OriginalRequest.SfuSocketIds.FirstOrDefault(kvp => kvp.Key == connection.Id).Value.SfuSocketId;
                    _connectionStore.AssignSfuInfo(connection, request.OriginalRequest.ConferenceId, socketId);
                }

                // The old leg one is removed before CreateFrom builds its SelectLine replacement
                // below.
                _connectionStore.RemoveConnection(toUpdate);

                // A leg two that is Held or LaOnHold is resumed. The AR for the added leg is
                // wanted only for LaOnHold with leg one in SelectLine.
                if (toConnectWith.InvokeMode == CloudDialToneInvokeMode.Held || toConnectWith.InvokeMode == CloudDialToneInvokeMode.LaOnHold)
                {
                    result.ShouldGenerateARForAddLeg = toConnectWith.InvokeMode == CloudDialToneInvokeMode.LaOnHold && toUpdate.InvokeMode == CloudDialToneInvokeMode.SelectLine;
                    result.ShouldResumeLeg2 = true;
                }
                result.ToConnect = _connectionStore.CreateFrom(toUpdate, toUpdate.Device, CloudDialToneInvokeMode.SelectLine);
                // Example: leg two is active on a headset and leg one is on a handset. Leg two is
                // not resumed and the devices differ, so it is looked up inside the new
                // connection. With equal devices, or when leg two is resumed, this stays null.
                result.Leg2ToSwitchDevice = !result.ShouldResumeLeg2 &&
                                            toConnectWith.Device != toUpdate.Device
                    ? result.ToConnect.Match<CloudDialToneConnection>(toConnectWith.Id)
                    : null;
            }
            // Outcome stays Success on every path, including invalid requests; callers read
            // RequestValid and FailureReason instead.
            return result;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneSfuConferenceResponseStrategy;
    }
}
