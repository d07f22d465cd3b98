/*
 * Settles a response to a pending cloud dial tone request. It finds the stored connection by the
 * response's RequestId, removes it from the store, and decides which connections to connect,
 * release or hold. The result always ends as Success, even when nothing matched. It always carries
 * the devices the store reports as in use.
 */
using System.Linq;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Components.Audio;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtLaConnectionResponseStrategy : ConnectionStrategyBase<CdtLaConnectionResponseRequest, CdtLaConnectionResponseResult>
    {
        readonly IConnectionStore _connectionStore;

        public CdtLaConnectionResponseStrategy(IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager)
            : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtLaConnectionResponse;

        public override CdtLaConnectionResponseResult Execute(CdtLaConnectionResponseRequest request)
        {
            var result = new CdtLaConnectionResponseResult();

            var matchedConnection = _connectionStore.Match(request.RequestId);
            if (matchedConnection != null)
            {
                _connectionStore.RemoveConnection(matchedConnection);
                // Underlying is cast with as, so MatchedRequest is null when it is not a
                // CdtExtensionAppearanceRequest.
                result.MatchedRequest = matchedConnection.Underlying as Cdt.CdtExtensionAppearanceRequest;

                // Reject recreates a connection on the matched device in Reject mode and holds or
                // releases nothing else.
                if (request.InvokeMode == CloudDialToneInvokeMode.Reject)
                {
                    result.ToConnect = _connectionStore.CreateCloudDialToneConnection(matchedConnection.Device, request.Source,
                        CloudDialToneInvokeMode.Reject);
                }
                else
                {
                    if (request.InvokeMode == CloudDialToneInvokeMode.HoldAnswer)
                    {
                        // Only HoldAnswer puts the matched connection in ToRelease. Other
                        // non-reject modes leave it out, though it has already left the store.
                        result.ToRelease.Add(matchedConnection);
                    }

                    // Looks for another connection on the same device that is at the desk phone or
                    // already answered. For example, an AcceptAnswer call there is removed from
                    // the store, and a copy made by CreateFrom in HeldByA2 mode goes into ToHold.
                    var activeConnection = _connectionStore.GetAllConnections()
                        .OfType<CloudDialToneConnection>()
                        .FirstOrDefault(c => c.Device == matchedConnection.Device &&
                                             (c.InvokeMode == CloudDialToneInvokeMode.DeskPhone || c.InvokeMode == CloudDialToneInvokeMode.AcceptAnswer));

                    if (activeConnection !=null)
                    {
                        _connectionStore.RemoveConnection(activeConnection);
                        result.ToHold.Add(_connectionStore.CreateFrom(activeConnection, activeConnection.Device,CloudDialToneInvokeMode.HeldByA2));
                    }
                }
            }

            foreach (var source in _connectionStore.GetAllUsedDevices())
            {
                // ContainsKey guards the Add, which would throw on a key already present.
                if (!result.DeviceInUse.ContainsKey(source.Key))
                {
                    result.DeviceInUse.Add(source.Key, source.Value);
                }
            }

            result.Outcome = ConnectionResultOutcome.Success;

            return result;
        }
    }
}
