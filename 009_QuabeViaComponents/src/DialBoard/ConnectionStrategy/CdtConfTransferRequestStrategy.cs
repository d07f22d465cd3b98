/*
 * Sets up the merged conference or transfer once both call legs are still in the state the SIP
 * request captured. Execute looks up both legs in the connection store by their C9RefNum and
 * compares them with the request. If a leg is missing, reassigned or changed, it reports failure.
 * Otherwise it removes both legs and rebuilds them as held, merged or separate connections. The
 * result starts as succeeded and is only marked failed by these checks. Each path that removes a
 * leg from the store also recreates it or appends it to another connection.
 */
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtConfTransferRequestStrategy : ConnectionStrategyBase<CdtConfTransferRequestRequest, CdtConfTransferRequestResult>
    {
        /// <summary>
        /// Shared store used to look up, remove, recreate and append the two legs.
        /// </summary>
        private readonly IConnectionStore _connectionStore;

        public CdtConfTransferRequestStrategy(IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager) :
            base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtConfTransferRequest;

        public override CdtConfTransferRequestResult Execute(CdtConfTransferRequestRequest confTransferRequest)
        {
            // Failure is signalled through Succeed and FailureReason; Outcome stays Succeed on
            // every path, so callers must check Succeed.
            var result = new CdtConfTransferRequestResult { Outcome = ConnectionResultOutcome.Succeed, Succeed = true };

            // Match returns null when no CloudDialToneConnection with that reference is in the
            // store any more, which sends execution into the failure branch below.
            var leg1NewConnection = _connectionStore.Match<CloudDialToneConnection>(confTransferRequest.ConfTransferSipRequest.LegOneModel.C9RefNum);
            var leg2NewConnection = _connectionStore.Match<CloudDialToneConnection>(confTransferRequest.ConfTransferSipRequest.LegTwoModel.C9RefNum);

            // Check leg connections were changed after sending out request 
            // Defer invoke after connections are handled in main sip dialog model 
            if (leg1NewConnection == null || leg2NewConnection == null ||
                (confTransferRequest.InvokeMode == CloudDialToneInvokeMode.CompleteConferenceTransferRequest &&
                    (leg1NewConnection.ConfTransferRequest != confTransferRequest.ConfTransferSipRequest || leg2NewConnection.ConfTransferRequest != confTransferRequest.ConfTransferSipRequest)))
            {
                // It's required to refresh the leg, otherwise it would stuck on transfer screen, as the original request won't complete 
                if (leg1NewConnection != null)
                {
                    // Removing and then recreating with the same device and invoke mode replaces
                    // the store entry with a fresh connection built from the current one.
                    _connectionStore.RemoveConnection(leg1NewConnection);
                    _connectionStore.CreateFrom(leg1NewConnection, leg1NewConnection.Device, leg1NewConnection.InvokeMode);
                }

                if (leg2NewConnection != null)
                {
                    _connectionStore.RemoveConnection(leg2NewConnection);
                    _connectionStore.CreateFrom(leg2NewConnection, leg2NewConnection.Device, leg2NewConnection.InvokeMode);
                }

                // Only reached when a leg is gone or, in CompleteConferenceTransferRequest mode, a
                // leg no longer carries this exact request object.
                result.Succeed = false;
                result.FailureReason = "Unable to complete Conference. One or more calls have been modified whilst joining conference";
            }
            else
            {
                // Check all connections are same always, bypass conn type as it's being updated for each conn 
                var newConnectionList = GetAllAndMergeToList(leg1NewConnection, leg2NewConnection).ToList();
                // Snapshot of the legs taken when the request was built, compared with the store's
                // current legs.
                var connsToCheck = GetAllAndMergeToList(confTransferRequest.ConfTransferSipRequest.LegOneConnection, confTransferRequest.ConfTransferSipRequest.LegTwoConnection).ToList();

                // On a mismatch the store is left as it is, unlike the first failure branch, which
                // rebuilds the legs.
                if (!AreConnectionsSame(connsToCheck, newConnectionList))
                {
                    result.Succeed = false;
                    result.FailureReason = "Unable to complete Conference. One or more calls have been modified whilst joining conference";
                }
                else
                {
                    // Both legs leave the store here; each branch below puts leg 1 back and either
                    // recreates leg 2 or attaches it to leg 1.
                    _connectionStore.RemoveConnection(leg1NewConnection);
                    _connectionStore.RemoveConnection(leg2NewConnection);

                    // With an SFU mode set and a failed socket result, both legs are rebuilt as
                    // Held and passed back in ToHold, carrying the socket's failure text.
                    if (confTransferRequest.ConfTransferSipRequest.SfuMode != CdtTransferSfuMode.None && !confTransferRequest.ConfTransferSipRequest.SocketResultSucceed)
                    {
                        result.Succeed = false;
                        result.FailureReason = confTransferRequest.ConfTransferSipRequest.SocketResultFailureReason;
                        result.ToHold.Add(_connectionStore.CreateFrom(leg1NewConnection, leg1NewConnection.Device, CloudDialToneInvokeMode.Held));
                        result.ToHold.Add(_connectionStore.CreateFrom(leg2NewConnection, leg2NewConnection.Device, CloudDialToneInvokeMode.Held));
                    }
                    else
                    {
                        // Leg 1 is always recreated in its current mode; what happens to leg 2
                        // depends on the mode.
                        var cdtLeg1FinalConnection = _connectionStore.CreateFrom(leg1NewConnection, leg1NewConnection.Device, leg1NewConnection.InvokeMode);

                        if (confTransferRequest.InvokeMode == CloudDialToneInvokeMode.CompleteConferenceTransferRequest)
                        {
                            // Leg 2 is appended under the new leg 1 connection. Both get the
                            // request assigned, which CdtConfTransferResponseStrategy later checks
                            // through leg 1's ConfTransferRequest and leg 2's Parent.
                            var cdtLeg2AddLegFinalConnection = _connectionStore.AppendCdtConnection(leg2NewConnection.Device, leg2NewConnection.Underlying, cdtLeg1FinalConnection, leg2NewConnection.InvokeMode);

                            _connectionStore.AssignConfTransferRequest(cdtLeg1FinalConnection, confTransferRequest.ConfTransferSipRequest);
                            _connectionStore.AssignConfTransferRequest(cdtLeg2AddLegFinalConnection, confTransferRequest.ConfTransferSipRequest);
                        }
                        else if (leg1NewConnection.InvokeMode == CloudDialToneInvokeMode.ManualConf)
                        {
                            // A manual conference folds leg 2's underlying call into leg 1's
                            // connection on leg 1's device, in Normal mode.
                            _connectionStore.AppendCdtConnection(cdtLeg1FinalConnection.Device, leg2NewConnection.Underlying, cdtLeg1FinalConnection,
                                CloudDialToneInvokeMode.Normal);
                        }
                        else
                        {
                            // In any other mode the legs stay separate and leg 2 is recreated on
                            // its own device.
                            _connectionStore.CreateFrom(leg2NewConnection, leg2NewConnection.Device, leg2NewConnection.InvokeMode);
                        }
                    }
                }
            }

            return result;
        }
    }
}
