/*
 * Completes or rejects a pending conference transfer when its response arrives. Execute first
 * checks that both legs still exist, that leg 1 carries a CdtCompleteConferenceTransferRequest
 * with the same id, and that leg 2 is parented to leg 1. If any check fails, it releases whichever
 * legs are not joined and marks the request invalid. Otherwise leg 1 is removed. In Normal mode it
 * is rebuilt as the connection to bring up. In the denied mode it is split from leg 2 and put on
 * hold.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Cdt;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtConfTransferResponseStrategy : ConnectionStrategyBase<CdtConfTransferResponseRequest, CdtConfTransferResponseResult>
    {
        private readonly IConnectionStore _connectionStore;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        public CdtConfTransferResponseStrategy(IConnectionStore connectionStore, IUserPreferenceCacheService userPreferenceCacheService, IAudioDeviceManager audioDeviceManager) : 
            base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtConfTransferResponse;

        public override CdtConfTransferResponseResult Execute(CdtConfTransferResponseRequest request)
        {
            var result = new CdtConfTransferResponseResult();
            // AutoHold preference is read up front and only used when the response is denied.
            var autoHold = _userPreferenceCacheService.Pbx.AutoHold;
            result.Outcome = ConnectionResultOutcome.Succeed;
            result.RequestValid = true;

            var leg1NewConnection = _connectionStore.Match<CloudDialToneConnection>(request.Leg1C9Ref);
            var leg2NewConnection = _connectionStore.Match<CloudDialToneConnection>(request.Leg2C9Ref);
            // currentRequest is null when leg 1 is missing or carries some other request type, and
            // either case fails the check below.
            var currentRequest = leg1NewConnection?.ConfTransferRequest as CdtCompleteConferenceTransferRequest;

            // Check connections after request, defer invoke after connections are handled in main sip dialog model
            if (leg1NewConnection == null || leg2NewConnection == null || currentRequest == null ||
                currentRequest.RequestId != request.RequestId || leg2NewConnection.Parent != leg1NewConnection)
            {
                if (leg1NewConnection != null)
                {
                    // Unlike the request strategy, a stale leg 1 is not recreated but handed back
                    // for release.
                    _connectionStore.RemoveConnection(leg1NewConnection);
                    result.ToRelease.Add(leg1NewConnection);
                }

                if (leg2NewConnection != null)
                {
                    // if the thread lost the race conditions, don't release the line, because it has been added to a conf
                    if (leg2NewConnection.Parent == null || leg2NewConnection.Parent != leg1NewConnection)
                    {
                        // Leg 2 is only released when it is not attached to leg 1.
                        _connectionStore.RemoveConnection(leg2NewConnection);
                        result.ToRelease.Add(leg2NewConnection);
                    }
                }
                
                // Outcome stays Succeed; invalidity is reported through RequestValid and
                // FailureReason.
                result.RequestValid = false;
                result.FailureReason = "Merge aborted due to calls were changed.";
            }
            else
            {
                // Only leg 1 is removed; the branches below rebuild from it, and leg 2 is reached
                // through it.
                _connectionStore.RemoveConnection(leg1NewConnection);

                if (request.InvokeMode == CloudDialToneInvokeMode.Normal)
                {
                    // leg-2 should be resumed only if in transfer or local hold, and in transfer mode it requires AutoResume
                    if (leg2NewConnection.InvokeMode == CloudDialToneInvokeMode.Held || leg2NewConnection.InvokeMode == CloudDialToneInvokeMode.Transfer)
                    {
                        // Example: leg 2 in Transfer with leg 1 in Normal sets both flags. Leg 2
                        // in Held sets only ShouldResumeLeg2.
                        result.ShouldGenerateARForAddLeg = 
                            leg2NewConnection.InvokeMode == CloudDialToneInvokeMode.Transfer &&
                                leg1NewConnection.InvokeMode == CloudDialToneInvokeMode.Normal;
                        result.ShouldResumeLeg2 = true;
                    }

                    result.ToConnect = _connectionStore.CreateFrom(leg1NewConnection, leg1NewConnection.Device, CloudDialToneInvokeMode.Normal);
                    // If the result completes transfer, and call is on a different device than the leg 1 device, then a resume should be generated
                    result.Leg2ToSwitchDevice = !result.ShouldResumeLeg2 && leg2NewConnection.Device != leg1NewConnection.Device ? 
                        result.ToConnect.Match<CloudDialToneConnection>(leg2NewConnection.Id) : null;
                    result.OriginalRequest = currentRequest;

                }
                else if (request.InvokeMode == CloudDialToneInvokeMode.CompleteConferenceTransferResponseDenied)
                {
                    result.OriginalRequest = currentRequest;
                    // Leg 2 is detached before leg 1 is rebuilt as Held, so the held connection no
                    // longer includes it. Leg 2 then goes to the hold-or-release helper with the
                    // AutoHold preference.
                    leg1NewConnection.Remove(leg2NewConnection);
                    result.ToHold.Add(_connectionStore.CreateFrom(leg1NewConnection, leg1NewConnection.Device, CloudDialToneInvokeMode.Held));
                    SetupHoldOrReleaseResult(_connectionStore, leg2NewConnection.Device, leg2NewConnection, result, autoHold);
                }
            }

            return result;
        }
    }
}
