/*
 * Immutable positional record describing an intercom invitation and compared by value across all
 * seven fields; the static strings are shared labels for peer-to-peer, peer-to-group and SIP
 * intercom calls.
 */
namespace DrameNix.Common.DialPadState
{
    public record IntercomInvitationData(
         bool IsPeerToPeer,
         string IntercomUsers,
         string IntercomGroups,
         string IsP2P,
         bool IsSip,
         bool IsIgnored,
         string FeFirmName)
    {

        public static readonly string _p2pString = "Peer To Peer";
        public static readonly string _p2GroupString = "Peer To Group";
        public static readonly string SipIntercomLabel = "SIP Intercom";
    }
}
