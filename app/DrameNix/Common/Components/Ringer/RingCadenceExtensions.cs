/*
 * Converts ring cadence preferences between stored strings and the RingCadence enum, reading both
 * the current display strings and the older lowercase ones but writing only the display strings.
 */
using System.Collections.Generic;

namespace DrameNix.Common.Components.Ringer
{
    public static class RingCadenceExtensions
    {
        // OnHook/OffHook user preference strings
        private const string None = "No Ring";
        private const string Single = "Single Ring";
        private const string Continuous = "Continuous Ring";

        // OnHook/OffHook legacy user preference strings
        private const string LegacyUserPrefNone = "none";
        private const string LegacyUserPrefSingle = "single";
        private const string LegacyUserPrefContinuous = "continuous";

        /// <summary>
        /// Matching is case-sensitive and both spellings of a cadence give the same value; anything
        /// unmatched, including null or "None" in other casing, falls back to Single instead of
        /// throwing.
        /// </summary>
        public static RingCadence Cadence(this string cadenceString)
        {
            switch (cadenceString)
            {
                case None:
                case LegacyUserPrefNone:
                    return RingCadence.None;
                case Single:
                case LegacyUserPrefSingle:
                    return RingCadence.Single;
                case Continuous:
                case LegacyUserPrefContinuous:
                    return RingCadence.Continuous;
                default:
                    return RingCadence.Single;
            }
        }

        /// <summary>
        /// Always emits the display form, so a legacy value is rewritten on a round trip:
        /// "continuous" becomes Continuous, which becomes "Continuous Ring"; an undefined enum
        /// value is written as Single.
        /// </summary>
        public static string ToConfigString(this RingCadence cadence)
        {
            switch (cadence)
            {
                case RingCadence.None:
                    return None;
                case RingCadence.Single:
                    return Single;
                case RingCadence.Continuous:
                    return Continuous;
                default:
                    return Single;
            }
        }

        /// <summary>
        /// Choices in None, Single, Continuous order, each of which parses back through Cadence.
        /// </summary>
        public static readonly List<string> CadenceOptions = new List<string>
        {
            None,
            Single,
            Continuous
        };
    }
}
