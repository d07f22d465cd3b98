using DrameNix.Common.DialPadState.CallConnections;
using System.Collections.Generic;

namespace QuabeVia.Components.Cdt
{
    public class CdtCompleteConferenceTransferRequest : CdtConferenceRequestBase
    {
        public CdtCompleteConferenceTransferRequest()
        {
            // Starts empty so callers can add sockets without a null check; the setter can still
            // replace it, including with null.
            SfuSocketIds = new Dictionary<string, SfuInfo>();
        }

        public ICdtExtensionAppearanceModel LegTwoModel { get; set; }

        public Dictionary<string, SfuInfo> SfuSocketIds { get; set; }

        // For Transfer
        public DrameNix.Common.DialPadState.CallConnections.CloudDialToneConnection LegOneConnection { get; set; } // CloudDialToneConnection for A (held one), it should switch into B, send message to A to switch into B
        public DrameNix.Common.DialPadState.CallConnections.CloudDialToneConnection LegTwoConnection { get; set; } // CloudDialToneConnection for B (active one), it should switch into A, send message to B to switch into A

        public string ConferenceId { get; set; }

        public SfuMode SfuMode { get; set; }

        /// <summary>
        /// Read together with SocketResultFailureReason, which carries the reason only when this is
        /// false.
        /// </summary>
        public bool SocketResultSucceed { get; set; }

        public string SocketResultFailureReason { get; set; }

        public DrameNix.Common.DialPadState.CallConnections.IConnection ConnectionToRelease { get; set; }
    }
}
