using System.Collections.Generic;

namespace QuabeVia.Components.Cdt
{
    // Performe leg1 split, usually for SFU only
    public class CdtConferenceSplitRequest : CdtConferenceRequestBase
    {
        public CdtConferenceSplitRequest()
        {
            // Created once here and has no setter, so callers fill this same dictionary and can
            // never replace it.
            SfuSocketIds = new Dictionary<string, SfuInfo>();
        }

        //  RegisterOnSplit, UnregisterOnSplit
        public Dictionary<string, SfuInfo> SfuSocketIds { get; }

        public string ConferenceId { get; set; }

        // For SplitAction, SFU only
        public ICdtExtensionAppearanceModel LegTwoModel { get; set; }
    }

// Contains information about SFU sockets, including whther confrencee is connected as farend or not and where to route the call
    public class SfuInfo
    {
        public string ConfPid { get; }

        public string MePid { get; }

        public string ConfSocketId { get; }

        // Indicates if we connected as a farend, in which case we'll perform routing using our meSocketId, else use confSocketId for routing
        public bool ConnectedAsFarend { get; }

        // SFU CallConnection will set this value when it is registered
        public string SfuSocketId { get; set; }

        // Message to forward OutgoingCallRequest.Message or ExtraData to CDT when the call is established
        public MineTra.Contracts.Gateway.Models.InstantMessage Message { get; set; }

        /// <summary>
        /// SfuSocketId defaults to empty until the SFU call connection registers and sets it;
        /// Message starts null and is filled later by the caller.
        /// </summary>
        public SfuInfo(string confPid, string confSocketId, string mePid, string sfuSocketId = "", bool connectedAsFarend = false)
        {
            ConfPid = confPid;
            ConfSocketId = confSocketId;
            MePid = mePid;
            ConnectedAsFarend = connectedAsFarend;
            SfuSocketId = sfuSocketId;
            Message = null;
        }
    }
}
