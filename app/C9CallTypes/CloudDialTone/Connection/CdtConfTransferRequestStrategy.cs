/*
 * Checks that both legs of a conference-transfer request still match what the connection store
 * holds, then rebuilds the store entries for the merged or refused conference. Both legs are
 * looked up by the C9RefNum in the SIP request's leg models. Execute starts from a successful
 * result and only sets Succeed and FailureReason on failure, so Outcome stays Success on every
 * path. When a check fails, each leg found is removed and re-created as it was. When the checks
 * pass, leg one becomes the new call, and leg two is appended under it or re-created beside it,
 * unless a failed SFU socket step sends both legs to hold.
 */
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using System.Linq;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtConfTransferRequestStrategy : ConnectionStrategyBase<CdtConfTransferRequestRequest, CdtConfTransferRequestResult>
    {
        private readonly IConnectionStore _connectionStore;

        public CdtConfTransferRequestStrategy(IConnectionStore connectionStore,
            IAudioDeviceManager audioDeviceManager) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneConfTransferRequestStrategy;

        public override CdtConfTransferRequestResult Execute(CdtConfTransferRequestRequest confTransferRequest)
        {
            var result = new CdtConfTransferRequestResult { Outcome = ConnectionResultOutcome.Success, Succeed = true };
            // A leg missing from the store gives null here and fails the check below.
            var leg1Connection = _connectionStore.Match<ICloudDialToneConnection>(confTransferRequest.ConfTransferSipRequest.LegOneModel.C9RefNum);
            var leg2Connection = _connectionStore.Match<ICloudDialToneConnection>(confTransferRequest.ConfTransferSipRequest.LegTwoModel.C9RefNum);
            // The merge is refused when either leg is gone. For ConferenceSupervisedMerge only, it
            // is also refused when either stored leg no longer points to this same conf-transfer
            // SIP request; other modes skip that comparison.
            if (leg1Connection is null || leg2Connection is null ||
                (confTransferRequest.InvokeMode == CloudDialToneInvokeMode.ConferenceSupervisedMerge &&
                    (leg1Connection.ConfTransferRequest != confTransferRequest.ConfTransferSipRequest
                    || leg2Connection.ConfTransferRequest != confTransferRequest.ConfTransferSipRequest)))
            {
                // Each leg found is removed and re-created with its own device and invoke mode,
                // which puts it back in the store unchanged; nothing goes into ToHold or ToRelease
                // on this path.
                if (leg1Connection != null)
                {
                    _connectionStore.RemoveConnection(leg1Connection);
                    _connectionStore.CreateFrom(leg1Connection, leg1Connection.Device, leg1Connection.InvokeMode);
                }
                if (leg2Connection != null)
                {
                    _connectionStore.RemoveConnection(leg2Connection);
                    _connectionStore.CreateFrom(leg2Connection, leg2Connection.Device, leg2Connection.InvokeMode);
                }
                result.Succeed = false;
                result.FailureReason = "Unable to complete Conference. One or more calls have been modified whilst joining conference";
            }
            else
            {
                // The stored legs and the legs captured in the SIP request are each expanded with
                // GetAllAndMergeToList and compared by AreConnectionsSame. A difference fails the
                // merge with the same message as above, and the store is not touched on that path.
                var originalLegsAndChildren = GetAllAndMergeToList(leg1Connection, leg2Connection).ToList();

                var requestLegsAndChildren = GetAllAndMergeToList(confTransferRequest.ConfTransferSipRequest.LegOneConnection, confTransferRequest.ConfTransferSipRequest.LegTwoConnection).ToList();
                if (!AreConnectionsSame(requestLegsAndChildren, originalLegsAndChildren))
                {
                    result.Succeed = false;
                    result.FailureReason = "Unable to complete Conference. One or more calls have been modified whilst joining conference";
                }
                else
                {
                    // Both old entries are removed before anything is re-created from them.
                    _connectionStore.RemoveConnection(leg1Connection);
                    _connectionStore.RemoveConnection(leg2Connection);
                    //  Conference creation failed, both legs are put on hold
                    if (confTransferRequest.ConfTransferSipRequest.SfuMode != SfuMode.None &&
                        !confTransferRequest.ConfTransferSipRequest.SocketResultSucceed)
                    {
                        result.Succeed = false;
                        result.FailureReason = confTransferRequest.ConfTransferSipRequest.SocketResultFailureReason;
                        // Both legs are re-created as OutboundCall whatever their earlier mode,
                        // and are handed back in ToHold.
                        result.ToHold.Add(_connectionStore.CreateFrom(leg1Connection, leg1Connection.Device, CloudDialToneInvokeMode.OutboundCall));
                        result.ToHold.Add(_connectionStore.CreateFrom(leg2Connection, leg2Connection.Device, CloudDialToneInvokeMode.OutboundCall));
                    }
                    else
                    {
                        // Leg one is re-created first so that leg two can be appended to it as a
                        // child in the branches below.
                        var convertedCall = _connectionStore.CreateFrom(leg1Connection, leg1Connection.Device, leg1Connection.InvokeMode);
                        if (confTransferRequest.InvokeMode == CloudDialToneInvokeMode.ConferenceSupervisedMerge)
                        {
                            // In a supervised merge, leg two keeps its own device and invoke mode
                            // under the new call. Both new entries get the SIP request assigned,
                            // which is what the check at the top compares on a later request.
                            var converted = _connectionStore.AppendCdtConnection(leg2Connection.Device, leg2Connection.Underlying, convertedCall,
                                leg2Connection.InvokeMode);
                            _connectionStore.AssignConfTransferRequest(convertedCall, confTransferRequest.ConfTransferSipRequest);
                            _connectionStore.AssignConfTransferRequest(converted, confTransferRequest.ConfTransferSipRequest);
                        }
                        else if (leg1Connection.InvokeMode == CloudDialToneInvokeMode.InboundCall)
                        {
                            // For an inbound leg one, leg two joins as a MergeConferenceJoinee on
                            // leg one's device. With any other mode leg two is re-created as it was.
                            _connectionStore.AppendCdtConnection(convertedCall.Device, leg2Connection.Underlying, convertedCall, CloudDialToneInvokeMode.MergeConferenceJoinee);
                        }
                        else
                        {
                            // Here leg two stands alone again, not linked to the re-created leg
                            // one.
                            _connectionStore.CreateFrom(leg2Connection, leg2Connection.Device, leg2Connection.InvokeMode);
                        }
                    }
                }
            }
            return result;
        }
    }
}
