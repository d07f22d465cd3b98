/*
 * Holds what CdtLaConnectionResponseStrategy decided: the connection to bring up, the appearance
 * request that was matched, and a snapshot of which audio devices are busy with which call type.
 */
using System.Collections.Generic;
using IAppearanceModel = QuabeVia.Components.Cdt.ICdtExtensionAppearanceModel;
using CdtExtensionAppearanceRequest = QuabeVia.Components.Cdt.CdtExtensionAppearanceRequest;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtLaConnectionResponseResult : ConnectionResultBase, IConnectionResult<CloudDialToneConnection>
    {
        public CdtLaConnectionResponseResult()
        {
            // DeviceInUse starts empty rather than null, so the strategy can add devices to it
            // straight away.
            DeviceInUse = new Dictionary<AudioDeviceTarget, CallType>();
        }

        public CloudDialToneConnection ToConnect { get; set; }

        public override ReleaseReason ReleaseReason { get; set; }

        public CdtExtensionAppearanceRequest MatchedRequest { get; set; }

        public IDictionary<AudioDeviceTarget, CallType> DeviceInUse { get; set; }

        public override string GenerateLog(string identifier)
        {
            return base.GenerateLog(identifier) ?? "";
        }

        protected override string LogToConnect(string identifier)
        {
            // Prints "ToConnect: Empty" when nothing is to be connected.
            return ToConnect != null ? "ToConnect: \n - " + ToConnect.GenerateLog(identifier) : "ToConnect: Empty";
        }
    }
}
