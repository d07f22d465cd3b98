/*
 * Result of a line-appearance response. It carries the connection to connect, the extension
 * appearance request the response matched, and a map from each used device to its call type. The
 * constructor creates an empty map so the strategy can add to it directly.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CallConnections;
using System.Collections.Generic;
using C9CallTypes.CloudDialTone.Contracts.Connection;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtLaConnectionResponseResult : ConnectionResultBase, IConnectionResult<ICloudDialToneConnection>
    {
        public CdtLaConnectionResponseResult()
        {
            DeviceInUse = new Dictionary<AudioDeviceTarget, CallType>();
        }

        public ICloudDialToneConnection ToConnect { get; set; }
        public override ReleaseReason ReleaseReason { get; set; }
        public CdtExtensionAppearanceRequest MatchedRequest { get; set; }
        public IDictionary<AudioDeviceTarget, CallType> DeviceInUse { get; set; }

        public override string GenerateLog(string identifier)
        {
            // A null base log becomes an empty string; nothing further is appended.
            var logString = base.GenerateLog(identifier) ?? "";

            return logString;
        }

        protected override string LogToConnect(string identifier)
        {
            if (ToConnect != null)
            {
                return "ToConnect: \n - " + ToConnect.GenerateLog(identifier);
            }
            else
            {
                return "ToConnect: Empty";
            }
        }
    }
}
