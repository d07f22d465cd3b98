/*
 * Runs the send step of an unsupervised conference merge. It first checks that both legs in the
 * store are still the same objects captured on the original request. If either leg changed, both
 * are rolled back to their current modes. If the socket result failed, both are put on hold, and
 * the existing conference may be split. Otherwise leg two is nested under leg one.
 */
using AudioDeviceTarget = MineTra.Contracts.AudioDeviceTarget;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using QuabeVia.Components.DialBoard.ConnectionStrategy;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtUnsupervisedConfInstantMessageSendStrategy : ConnectionStrategyBase<CdtUnsupervisedConfInstantMessageSendRequest, CdtUnsupervisedInstantMessageSendResult>
    {
        private readonly IConnectionStore _connectionStore;
        private readonly ICdtUnsupervisedConferenceManager _cdtUnsupervisedConferenceManager;

        public CdtUnsupervisedConfInstantMessageSendStrategy(IConnectionStore connectionStore, ICdtUnsupervisedConferenceManager cdtUnsupervisedConferenceManager, IAudioDeviceManager audioDeviceManager) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _cdtUnsupervisedConferenceManager = cdtUnsupervisedConferenceManager;
        }

        public override CdtUnsupervisedInstantMessageSendResult Execute(CdtUnsupervisedConfInstantMessageSendRequest instantMessageSendRequest)
        {
            var result = new CdtUnsupervisedInstantMessageSendResult
            {
                Outcome = ConnectionResultOutcome.Success,
                Succeed = true
            };
            
            var confTransferRequest = instantMessageSendRequest.OriginalRequest;

            // Legs are found by reference number and then compared by reference with the captured
            // connections. A replaced or missing connection fails the comparison.
            var legOne = _connectionStore.Match<CloudDialToneConnection>(confTransferRequest.LegOneModel.C9RefNum);
            var legTwo = _connectionStore.Match<CloudDialToneConnection>(confTransferRequest.LegTwoModel.C9RefNum);

            // On a mismatch, each leg still present is re-created with its current device and
            // mode. Nothing is returned in ToHold, and Succeed is set to false.
            if (!ReferenceEquals(legOne, confTransferRequest.LegOneConnection) 
                || !ReferenceEquals(legTwo, confTransferRequest.LegTwoConnection))
            {
                if (legOne != null)
                {
                    _connectionStore.RemoveConnection(legOne);
                    _connectionStore.CreateFrom(legOne, legOne.Device, legOne.InvokeMode);
                }

                if (legTwo != null)
                {
                    _connectionStore.RemoveConnection(legTwo);
                    _connectionStore.CreateFrom(legTwo, legTwo.Device, legTwo.InvokeMode);
                }

                result.Succeed = false;
                result.FailureReason = "Unable to complete Conference. One or more calls have been modified whilst joining conference";
            }
            else if (!confTransferRequest.SocketResultSucceed)
            {
                result.Succeed = false;
                result.FailureReason = confTransferRequest.SocketResultFailureReason;
                _connectionStore.RemoveConnection(legOne);
                _connectionStore.RemoveConnection(legTwo);
                result.ToHold.Add(_connectionStore.CreateFrom(legOne, legOne.Device, CloudDialToneInvokeMode.Hold));
                result.ToHold.Add(_connectionStore.CreateFrom(legTwo, legTwo.Device, CloudDialToneInvokeMode.Hold));

                // The list comes from the conference manager without creating an entry or asking
                // for the original. It replaces the empty list made by the result's constructor.
                if (instantMessageSendRequest.ShouldSplitAllExisting && !string.IsNullOrEmpty(confTransferRequest.ConferenceId))
                {
                    result.ToSplit = _cdtUnsupervisedConferenceManager.Get(confTransferRequest.ConferenceId, createWhenNotFound: false, getOriginal: false);
                }
            }
            else
            {
                // On success, leg two leaves the top level of the store and becomes a child of leg
                // one. Leg one itself stays in the store unchanged.
                _connectionStore.RemoveConnection(legTwo);
                legOne.Add(legTwo);
            }

            return result;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneUnsupervisedConferenceInstantMessageSendStrategy;
    }
}
