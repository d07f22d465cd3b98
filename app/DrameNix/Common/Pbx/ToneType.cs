using System;

namespace DrameNix.Common.Pbx
{
    /// <summary>
    /// The tone type
    /// </summary>
    [Flags]
    public enum ToneType
    {
        /// <summary>
        /// Powers of two, so detected types can be combined.
        /// </summary>
        eToneDtmf = 1,
        eToneBaudot = 2,
        eToneSIT = 4,
        eToneMF = 8,
        eToneEnergy = 16
    }
}
