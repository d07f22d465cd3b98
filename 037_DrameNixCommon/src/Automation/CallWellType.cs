/*
 * Call well types numbered 0 to 16 with no gaps; Idle is 0, so a default CallWellType is Idle.
 */
namespace DrameNix.Common.Automation
{
    public enum CallWellType
    {
        Idle = 0,

        IntercomRequest = 1,

        DynamicGroupIntercom = 2,

        Intercom = 3,

        RingDown = 4,

        Pbx = 5,

        PbxTransferConferenceLeg1 = 6,

        PbxTransferConference = 7,

        Cdt = 8,

        CdtUnsupervised = 9,

        CdtAppearanceRequest = 10,

        CdtTransferConferenceLeg1 = 11,

        CdtTransferConference = 12,

        ShoutDown = 13,

        CdtBoxOn = 14,

        Group = 15,

        /// <summary>
        /// NonMultiCastHoot holds the highest value, 16, so members added after it leave every
        /// existing number unchanged.
        /// </summary>
        NonMultiCastHoot = 16
    }
}
