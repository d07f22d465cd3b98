/*
 * Applies a backend response to a conference transfer by checking that the stored legs still match
 * the request, then reshaping them in the connection store. Leg one must still hold a
 * CdtCompleteConferenceTransferRequest with the response's RequestId, and leg two must still be
 * its child. Otherwise the stale legs are released and RequestValid goes false. For
 * MergeConferenceJoinee, leg one is re-created as a joinee call and returned in ToConnect. For
 * ConferenceUnsupervisedMergeRevert, leg two is detached, leg one is held as an outbound call, and
 * leg two goes through SetupHoldOrReleaseResult with the AutoHold preference.
 */
using C9CallTypes.CloudDialTone.Contracts.Connection;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using System.Collections.Generic;
using System.Linq;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtConfTransferResponseStrategy : ConnectionStrategyBase<CdtConfTransferResponseRequest, CdtConfTransferResponseResult>
    {
        private readonly IConnectionStore _connectionStore;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        public CdtConfTransferResponseStrategy(IConnectionStore connectionStore,
            IUserPreferenceCacheService userPreferenceCacheService,
            IAudioDeviceManager audioDeviceManager) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneConfTransferResponseStrategy;

        public override CdtConfTransferResponseResult Execute(CdtConfTransferResponseRequest request)
        {
            CdtConfTransferResponseResult result = new CdtConfTransferResponseResult();
            // The AutoHold preference is read once at the start and is used only by the revert
            // branch.
            bool autohold = _userPreferenceCacheService.Pbx.AutoHold;
            result.Outcome = ConnectionResultOutcome.Success;
            result.RequestValid = true;
            var leg1Connection = _connectionStore.Match<CloudDialToneConnection>(request.Leg1C9Ref);
            var leg2Connection = _connectionStore.Match<CloudDialToneConnection>(request.Leg2C9Ref);
            // The cast gives null when leg one holds another request type, and the check below
            // treats that as a stale request.
            var originalRequest = leg1Connection?.ConfTransferRequest as CdtCompleteConferenceTransferRequest;

            //If request becomes invalid by the time of backend response received, release calls and returns.
            if (leg1Connection == null || leg2Connection == null || originalRequest == null ||
                originalRequest.RequestId != request.RequestId  || leg2Connection.Parent != leg1Connection)
            {
                if (leg1Connection != null)
                {
                    _connectionStore.RemoveConnection(leg1Connection);
                    result.ToRelease.Add(leg1Connection);
                }
                if (leg2Connection != null)
                {
                    // A leg two still parented to leg one is not removed separately. The null test
                    // matters when leg one is missing: then Parent != leg1Connection compares null
                    // with null and is false, so a parentless leg two is released only through the
                    // is null test.
                    if (leg2Connection.Parent is null || leg2Connection.Parent != leg1Connection)
                    {
                        _connectionStore.RemoveConnection(leg2Connection);
                        result.ToRelease.Add(leg2Connection);
                    }
                }
                result.RequestValid = false;
                result.FailureReason = "Merge aborted due to calls were changed.";
                return result;
            }

            // Leg one is removed on every valid path. Any InvokeMode other than the two below
            // leaves it removed and returns a valid result with nothing else set.
            _connectionStore.RemoveConnection(leg1Connection);

            if (request.InvokeMode == CloudDialToneInvokeMode.MergeConferenceJoinee)
            {
                if (leg2Connection.InvokeMode == CloudDialToneInvokeMode.OutboundCall || leg2Connection.InvokeMode == CloudDialToneInvokeMode.ConsultationCall)
                {
                    // ShouldGenerateARForAddLeg is true only for a consultation leg two under a
                    // leg one that is itself a MergeConferenceJoinee; an outbound leg two gets
                    // only the resume flag.
                    result.ShouldGenerateARForAddLeg = leg2Connection.InvokeMode == CloudDialToneInvokeMode.ConsultationCall && leg1Connection.InvokeMode == CloudDialToneInvokeMode.MergeConferenceJoinee;
                    result.ShouldResumeLeg2 = true;
                }

                // Leg two is looked up by Id inside this re-created call, not in the store.
                result.ToConnect = _connectionStore.CreateFrom(leg1Connection, leg1Connection.Device, CloudDialToneInvokeMode.MergeConferenceJoinee);

                // Leg2 only switches device when it is not resumed and is on a different device than Leg1.
                result.Leg2ToSwitchDevice = !result.ShouldResumeLeg2 && leg2Connection.Device != leg1Connection.Device
                    ? result.ToConnect.Match<CloudDialToneConnection>(leg2Connection.Id)
                    : null;

                result.OriginalRequest = originalRequest;
            }
            else if (request.InvokeMode == CloudDialToneInvokeMode.ConferenceUnsupervisedMergeRevert)
            {
                result.OriginalRequest = originalRequest;

                //Remove leg2 from child
                leg1Connection.Remove(leg2Connection);

                // Leg one is re-created only after leg two has been detached from it, and it is
                // held as OutboundCall.
                result.ToHold.Add(_connectionStore.CreateFrom(leg1Connection, leg1Connection.Device, CloudDialToneInvokeMode.OutboundCall));
                // Leg two is handled on its own device, with the AutoHold preference read at the
                // start.
                SetupHoldOrReleaseResult(_connectionStore, leg2Connection.Device, leg2Connection, result, autohold);
            }

            return result;
        }
    }
}
