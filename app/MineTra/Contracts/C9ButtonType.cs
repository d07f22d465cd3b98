namespace MineTra.Contracts
{
    // IMPORTANT: This enum must match src/cores/C9Audio/base/enums_n_constants.h
    public enum C9ButtonType
    {
        C9_Shout,
        C9_Ring,

        /// <summary>
        /// Value 2 is left unused, so Hoot_Talker and Hoot_listener are pinned to 3 and 4.
        /// </summary>
        C9_Hoot_Talker = 3,
        C9_Hoot_listener = 4,

        /// <summary>
        /// Implicit numbering continues from 4, giving 5 and 6 to the SFU hoot entries.
        /// </summary>
        C9_SFU_Hoot_Talker,
        C9_SFU_Hoot_listener,

        /// <summary>
        /// Implicit 7; C9_Intercom is pinned to 8 and C9_SfuTvAudio to 11, so each value stays
        /// unique.
        /// </summary>
        C9_TvAudio, // Singleton.
        C9_SfuTvAudio = 11, // Singleton
        C9_Intercom = 8,

        C9_CloudDialTone = 12,

        // Added from the callers: the gateway (015) names these same values so.
        kShoutdown = C9_Shout,
        kPhone = C9_Ring,
        kIntercom = C9_Intercom,
        kTvAudio = C9_TvAudio,
        kCdt = C9_CloudDialTone,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        INBOUND = 13,
        Broadcast = 14
    }
}
