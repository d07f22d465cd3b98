using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Framework.Logging;
using QuabeVia.Components.Cdt;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using System.Linq;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    /// <summary>
    /// Settles a completed conference transfer in one of three ways: legs changed meanwhile, socket
    /// failure, or success where leg two joins leg one.
    /// </summary>
    public class CdtUnsupervisedConfInstantMessageSendStrategy :
        ConnectionStrategyBase<CdtUnsupervisedConfInstantMessageSendRequest, CdtUnsupervisedInstantMessageSendResult>
    {
        private readonly IConnectionStore _connectionStore;
        private readonly ICdtUnsupervisedConferenceManager _cdtUnsupervisedConferenceManager;

        public CdtUnsupervisedConfInstantMessageSendStrategy(IConnectionStore connectionStore,
            ICdtUnsupervisedConferenceManager cdtUnsupervisedConferenceManager,
            IAudioDeviceManager audioDeviceManager) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _cdtUnsupervisedConferenceManager = cdtUnsupervisedConferenceManager;
        }
        /// <summary>
        /// The result starts as Proceed and succeeded; each failure path only clears Succeed and
        /// sets a reason, so Outcome stays Proceed throughout.
        /// </summary>
        public override CdtUnsupervisedInstantMessageSendResult Execute(
            CdtUnsupervisedConfInstantMessageSendRequest instantMessageSendRequest)
        {
            var result = new CdtUnsupervisedInstantMessageSendResult()
            {
                Outcome = ConnectionResultOutcome.Proceed,
                Succeed = true
            };
            var cdtTransfer = instantMessageSendRequest.OriginalRequest;

            // Reference equality against the captured connections is what detects a change, so a
            // store that recreated a connection with the same values still counts as modified.
            var matchedLegOne = 
                _connectionStore.Match<CloudDialToneConnection>(cdtTransfer.LegOneModel.C9RefNum);
            var matchedLegTwo = 
                _connectionStore.Match<CloudDialToneConnection>(cdtTransfer.LegTwoModel.C9RefNum);

            //>>>> if either leg modified, determine the state and invalidate the CDT transfer response by updating;
            // ALL states determining perch and candidate seen;
            if (matchedLegOne != cdtTransfer.LegOneConnection ||
                matchedLegTwo != cdtTransfer.LegTwoConnection)
            {
                // Either leg may already be gone; a null match is skipped rather than recreated.
                if (matchedLegOne != null)
                {
                    // Removing before recreating keeps one entry per reference number, rebuilt
                    // with its current device and invoke mode so stale transfer state is dropped.
                    _connectionStore.RemoveConnection(matchedLegOne);

                    _connectionStore.CreateFrom(matchedLegOne, matchedLegOne.Device, matchedLegOne.InvokeMode);
                }

                if (matchedLegTwo != null)
                {
                    _connectionStore.RemoveConnection(matchedLegTwo);
                    _connectionStore.CreateFrom(matchedLegTwo, matchedLegTwo.Device, matchedLegTwo.InvokeMode);
                }

                result.Succeed = false;
                result.FailureReason =
                    "Unable to complete Conference. One or more calls have been modified whilst joining conference";
            }
            else if (!cdtTransfer.SocketResultSucceed)
            {
                result.Succeed = false;
                result.FailureReason = cdtTransfer.SocketResultFailureReason;

                //>>>> USP failure sequence; (mainly where board is perch and one of the candidate is the one in active call) 
                // DIRECT to HOLD
                _connectionStore.RemoveConnection(matchedLegOne);
                // Both legs are assumed still present on this path because they matched the
                // captured connections; a leg that was null in both would fail in CreateFrom.
                _connectionStore.RemoveConnection(matchedLegTwo);

                // Both legs are recreated in Hold mode on their own devices and reported for
                // holding.
                result.ToHold.Add(_connectionStore.CreateFrom(matchedLegOne, matchedLegOne.Device,
                    CloudDialToneInvokeMode.Hold));
                result.ToHold.Add(_connectionStore.CreateFrom(matchedLegTwo, matchedLegTwo.Device,
                    CloudDialToneInvokeMode.Hold));

                //>>>>>>> For instance where board is being used as a perch and the next transfer is capable of splitting existing,
                // should an USP Occur, since original perch leg has been released; additional leg is stuck as a holding leg;
                // alleviate by resetting the original existing (all from cache) as new instance;
                if (instantMessageSendRequest.ShouldSplitAllExisting && 
                    !string.IsNullOrEmpty(cdtTransfer.ConferenceId))
                {
                    // Replaces the empty list from the result constructor with whatever the
                    // manager returns for the conference.
                    result.ToSplit = _cdtUnsupervisedConferenceManager.Get(cdtTransfer.ConferenceId,false,false);
                }
            }
            // Succeed; Ideally everything in this block suppose to be execute in CdtExtensionCallEventManager on callback response; 
            // or as alternative could be part of the quick consultation class on callback;
            else
            {
                //>>>>> Key way to view: 
                //>>>>> "LEG 1" effectively is group or perch; as they are mostly the case where we have more than 1 available candidates;
                //>>>>> "LEG 2" effectively is what we dropping/adding/joining/conferencing to "leg 1"
                // remove leg 2 which the transfer is attempting to add/join to
                _connectionStore.RemoveConnection(matchedLegTwo);
                // add as a child
                matchedLegOne.Add(matchedLegTwo);
            }
            // On success nothing is held or released; leg two is only moved under leg one in the
            // store.
            return result;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtUnsupervisedConfInstantMessageSendStrategy;
    }
}
