/*
 * Reference-number prefixes that identify a call button's type; PbxVc and CloudDialToneVc share
 * "cDt", so the prefix alone cannot tell those two apart.
 */
namespace DrameNix.Common
{
    public class CallButtonConstants
    {
        public const string ShoutDownVc = "sPK";
        public const string RingDownVc = "sVC";
        public const string IntercomVc = "iCM";
        public const string PbxVc = "cDt";
        public const string DynamicIntercomVc = "dICM";
        public const string HootVc = "hoot";
        public const string CloudDialToneVc = "cDt";
        public const string SipDynamicIntercomVc = "SIPDICM";
        public const string NonMulticastTVAudioVc = "tv";
    }
}
