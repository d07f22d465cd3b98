/*
 * Names the kinds of trader button. Members take default ordinals from AudioBroadcast at 0 to
 * TvAudio at 17, so inserting or reordering members changes their numbers.
 */
namespace DrameNix.Common.Automation
{
    // ReSharper disable InconsistentNaming
    public enum TraderButtonType
    {
        AudioBroadcast,

        CdtBoxOn,

        CdtLineAppearance,

        CdtSpeedDial,

        Empty,

        EmptyFloat,

        EmptyActivity,

        Group,

        Hoot,

        Intercom,

        SipDynamicIntercomSpeedDial,

        NonMultiCastHoot,

        PbxLineAppearance,

        PbxSpeedDial,

        Pending,

        RingDown,

        ShoutDown,

        TvAudio
    }
}
