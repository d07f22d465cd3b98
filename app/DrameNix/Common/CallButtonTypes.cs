/*
 * Converts between call button reference numbers, CallType values and the strings other layers
 * use. GetCallType reads the type from a reference number's prefix, and the other methods map a
 * CallType to a connection name, a bridge button type or a prefix. VcType(string) and
 * IsValidCallType are built on GetCallType, so they share its prefix rules.
 */
namespace DrameNix.Common
{
    using MineTra.Contracts;
    using System;

    public class CallButtonTypes
    {
        private const string ShoutDown = "Shoutdown";
        private const string RingDown = "Ringdown";
        private const string Intercom = "Intercom";
        private const string Hoot = "Hoot";
        private const string Pbx = "Pbx";
        private const string CloudDialTone = "CloudDialTone";
        private const string TvAudio = "TvAudio";

        /// <summary>
        /// Tests prefixes in a fixed order and returns the first match: "sPK01" gives ShoutDown,
        /// and "cDt7" gives CloudDialTone, never Pbx, because the two share a prefix. Dynamic and
        /// SIP dynamic intercom prefixes are not checked, so "dICM3" returns null. The argument
        /// must not be null, since StartsWith is called on it.
        /// </summary>
        public static CallType? GetCallType(string c9RefNumber)
        {
            // check prefix for button type
            if (c9RefNumber.StartsWith(CallButtonConstants.ShoutDownVc))
            {
                return CallType.ShoutDown;
            }
            else if (c9RefNumber.StartsWith(CallButtonConstants.RingDownVc))
            {
                return CallType.RingDown;
            }
            else if (c9RefNumber.StartsWith(CallButtonConstants.IntercomVc))
            {
                return CallType.Intercom;
            }
            else if (c9RefNumber.StartsWith(CallButtonConstants.HootVc))
            {
                return CallType.Hoot;
            }
            else if (c9RefNumber.StartsWith(CallButtonConstants.CloudDialToneVc))
            {
                return CallType.CloudDialTone;
            }
            else if (c9RefNumber.StartsWith(CallButtonConstants.NonMulticastTVAudioVc))
            {
                return CallType.TvAudio;
            }

            // no match
            return null;
        }

        /// <summary>
        /// Returns the fixed connection name for each of the seven listed types and null for any
        /// other CallType.
        /// </summary>
        public static string ConnectionType(CallType callType)
        {
            switch (callType)
            {
                case CallType.ShoutDown:
                    return ShoutDown;
                case CallType.RingDown:
                    return RingDown;
                case CallType.Intercom:
                    return Intercom;
                case CallType.Pbx:
                    return Pbx;
                case CallType.Hoot:
                    return Hoot;
                case CallType.CloudDialTone:
                    return CloudDialTone;
                case CallType.TvAudio:
                    return TvAudio;
                default:
                    return null;
            }
        }

        /// <summary>
        /// CloudDialTone is reported to the bridge as RingDown; Pbx, TvAudio and unlisted types
        /// become NA.
        /// </summary>
        public static C9RecButtonType NativeAppBridgeCallType(CallType callType)
        {
            switch (callType)
            {
                case CallType.ShoutDown:
                    return C9RecButtonType.ShoutDown;
                case CallType.RingDown:
                case CallType.CloudDialTone:
                    return C9RecButtonType.RingDown;
                case CallType.Intercom:
                    return C9RecButtonType.Intercom;
                case CallType.Hoot:
                    return C9RecButtonType.Hoot;
                default:
                    return C9RecButtonType.NA;
            }
        }

        /// <summary>
        /// Returns the same prefixes as CallButtonConstants. Pbx and CloudDialTone both give "cDt",
        /// so VcType followed by GetCallType turns Pbx into CloudDialTone.
        /// </summary>
        public static string VcType(CallType callType)
        {
            switch (callType)
            {
                case CallType.ShoutDown:
                    return ("sPK");
                case CallType.RingDown:
                    return ("sVC");
                case CallType.Intercom:
                    return ("iCM");
                case CallType.Hoot:
                    return ("hoot");
                case CallType.Pbx:
                    return ("cDt");
                case CallType.CloudDialTone:
                    return ("cDt");
                case CallType.TvAudio:
                    return ("tv");
                default:
                    return (null);
            }
        }

        /// <summary>
        /// Reduces a reference number to its bare prefix, so "iCM42" gives "iCM"; returns null when
        /// no checked prefix matches.
        /// </summary>
        public static string VcType(string c9RefNum)
        {
            var callType = GetCallType(c9RefNum);

            if (callType.HasValue)
            {
                return VcType(callType.Value);
            }
            return null;
        }

        /// <summary>
        /// True only for the six prefixes GetCallType checks.
        /// </summary>
        public static bool IsValidCallType(string c9RefNumber)
        {
            var callType = GetCallType(c9RefNumber);

            return callType.HasValue;
        }
    }
}
