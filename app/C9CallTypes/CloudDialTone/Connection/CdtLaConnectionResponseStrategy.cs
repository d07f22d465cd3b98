/*
 * Handles the response to a pending line-appearance request by looking it up by request id and
 * removing it from the store. A SelectLine response creates a SelectLine connection on the same
 * device. Any other response first releases the pending connection if it is an Error, then
 * re-creates an Answered or StandBy cloud dial tone connection on that device as Held. In every
 * case, even when nothing matched, the result gets a copy of the used devices and a Success
 * outcome.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using System.Linq;
using C9CallTypes.CloudDialTone.Contracts.Connection;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtLaConnectionResponseStrategy : ConnectionStrategyBase<CdtLaConnectionResponseRequest, CdtLaConnectionResponseResult>
    {
        private readonly IConnectionStore _connectionStore;

        public CdtLaConnectionResponseStrategy(IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
        }
        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneLaResponseStrategy;

        public override CdtLaConnectionResponseResult Execute(CdtLaConnectionResponseRequest request)
        {
            CdtLaConnectionResponseResult result = new CdtLaConnectionResponseResult();
            var matchedConnection = _connectionStore.Match(request.RequestId);
            if (matchedConnection != null)
            {
                _connectionStore.RemoveConnection(matchedConnection);
                // Null when the matched connection's underlying object is not a
                // CdtExtensionAppearanceRequest.
                result.MatchedRequest = matchedConnection.Underlying as CdtExtensionAppearanceRequest;

                if (request.InvokeMode == CloudDialToneInvokeMode.SelectLine)
                {
                    result.ToConnect = _connectionStore.CreateCloudDialToneConnection(matchedConnection.Device, request.Source, CloudDialToneInvokeMode.SelectLine);
                }
                else
                {
                    // Modes other than Error and SelectLine do not release the matched connection;
                    // it has only been removed from the store above.
                    if (request.InvokeMode == CloudDialToneInvokeMode.Error)
                    {
                        result.ToRelease.Add(matchedConnection);
                    }
                    // Takes the first connection on the same device that is Answered or StandBy,
                    // because no new line now claims that device.
                    var otherConnection = _connectionStore.GetAllConnections().OfType<CloudDialToneConnection>().FirstOrDefault(c =>
                        c.Device == matchedConnection.Device && (c.InvokeMode == CloudDialToneInvokeMode.Answered ||
                                                                 c.InvokeMode == CloudDialToneInvokeMode.StandBy));
                    if (otherConnection != null)
                    {
                        _connectionStore.RemoveConnection(otherConnection);
                        // The old connection leaves the store and a Held copy on the same device
                        // is handed back for holding.
                        result.ToHold.Add(_connectionStore.CreateFrom(otherConnection, otherConnection.Device, CloudDialToneInvokeMode.Held));
                    }
                }
            }

            foreach (var deviceUsage in _connectionStore.GetAllUsedDevices())
            {
                // Keys already present are skipped, so a device seen twice keeps its first call
                // type; a plain Add would throw on a duplicate key.
                if (!result.DeviceInUse.ContainsKey(deviceUsage.Key))
                    result.DeviceInUse.Add(deviceUsage.Key, deviceUsage.Value);
            }

            result.Outcome = ConnectionResultOutcome.Success;

            return result;
        }
    }
}
