/*
 * Checks a conference completion response against the connection store and turns it into release,
 * connect or resume instructions. It finds both legs' cloud dial tone connections by Id. It then
 * compares the legs recorded in the original request with those built from leg one's current
 * connection; the first failing check decides the outcome. Outcome stays Success throughout, and
 * an expired or altered conference is reported only through RequestValid and FailureReason.
 */
using DrameNix.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using System.Linq;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.Audio;
using C9Logging.Contracts;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtSfuConferenceResponseStrategy : ConnectionStrategyBase<CdtSfuConferenceResponseRequest, CdtSfuConferenceResponseResult>
    {
        readonly ILogService _logService;
        readonly IConnectionStore _connectionStore;

        public CdtSfuConferenceResponseStrategy(ILogService logService, IConnectionStore connectionStore , IUserPreferenceCacheService userPreferenceCacheService, IAudioDeviceManager audioDeviceManager)
            : base(audioDeviceManager)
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
                OriginalRequest = request.OriginalRequest,
            };

            // Check if connections exist
            var matchedCloudConnectionLeg1 = _connectionStore.Match<CloudDialToneConnection>(request.OriginalRequest.LegOneConnection.Id);
            var matchedCloudConnectionLeg2 = _connectionStore.Match<CloudDialToneConnection>(request.OriginalRequest.LegTwoConnection.Id);


            // The expected list is built from the two legs stored in the original request. The
            // actual list is built from leg one's connection as the store now holds it.
            var matchedConnections = GetAllAndMergeToList(request.OriginalRequest.LegOneConnection, request.OriginalRequest.LegTwoConnection).ToList();
            var actualConnections = GetAllAndMergeToList(matchedCloudConnectionLeg1).ToList();

            var isSameConnection = AreConnectionsSame(matchedConnections, actualConnections);

            // A missing leg one yields null here, which differs from the RequestId. It is
            // therefore treated like a leg one tied to another request: logged as expired and
            // marked invalid, with the store untouched.
            if (matchedCloudConnectionLeg1?.ConfTransferRequest?.RequestId != request.OriginalRequest.RequestId)
            {
                _logService.Warn("Conference " + request.OriginalRequest.ConferenceId + " expired");
                result.RequestValid = false;
            }
            else if (!isSameConnection)
            {
                // When the legs differ, leg one is removed and released and leg two is flagged for
                // decoupling, but only if leg one still exists.
                if (matchedCloudConnectionLeg1 != null)
                {
                    _connectionStore.RemoveConnection(matchedCloudConnectionLeg1);
                    result.ToRelease.Add(matchedCloudConnectionLeg1);
                    result.ShouldDecoupleLeg2 = true;
                    result.FailureReason = "Unable to complete Conference. One or more calls have been modified whilst joining conference";
                }
                result.RequestValid = false;
            }
            else if (request.InvokeMode == CloudDialToneInvokeMode.SfuRejectComplete || request.InvokeMode == CloudDialToneInvokeMode.SfuRejectMerge)
            {
                // Either kind of SFU reject undoes the join in the same way, but RequestValid
                // stays true.
                _connectionStore.RemoveConnection(matchedCloudConnectionLeg1);
                result.ToRelease.Add(matchedCloudConnectionLeg1);
                result.FailureReason = "Unable to complete Conference. Please try again";
                result.ShouldDecoupleLeg2 = true;
            }
            else if (request.InvokeMode == CloudDialToneInvokeMode.Reject)
            {
                // Each non-SFU leg gets the socket id from the SfuSocketIds entry keyed by its own
                // Id before the store records conference info on it.
                var connection = actualConnections.Where(c => !c.IsSfu);
                foreach (var item in connection)
                {
                    var sfuSocketId = request.OriginalRequest.SfuSocketIds.FirstOrDefault(kvp => kvp.Key == item.Id).Value.SfuSocketId;
                    _connectionStore.AssignSfuInfo(item, request.OriginalRequest.ConferenceId, sfuSocketId);
                }
                _connectionStore.RemoveConnection(matchedCloudConnectionLeg1);

                if (matchedCloudConnectionLeg2.InvokeMode == CloudDialToneInvokeMode.HeldByA2 || matchedCloudConnectionLeg2.InvokeMode == CloudDialToneInvokeMode.DeskPhone)
                {
                    // The add-leg AR flag is set only when leg two is at the desk phone and leg
                    // one is in Reject mode. A HeldByA2 leg two is resumed without it.
                    result.ShouldGenerateARForAddLeg = matchedCloudConnectionLeg2.InvokeMode == CloudDialToneInvokeMode.DeskPhone && matchedCloudConnectionLeg1.InvokeMode == CloudDialToneInvokeMode.Reject;
                    result.ShouldResumeLeg2 = true;
                }

                result.ToConnect = _connectionStore.CreateFrom(matchedCloudConnectionLeg1, matchedCloudConnectionLeg1.Device, CloudDialToneInvokeMode.Reject);
                // For example, a leg two that is neither HeldByA2 nor at the desk phone and is on
                // another device is looked up inside the new connection for a device switch.
                result.Leg2ToSwitchDevice = result.ShouldResumeLeg2 == false && matchedCloudConnectionLeg2.Device != matchedCloudConnectionLeg1.Device
                    ? result.ToConnect.Match<CloudDialToneConnection>(matchedCloudConnectionLeg2.Id) : null;
            }
            return result;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtSfuConferenceResponse;
    }
}
