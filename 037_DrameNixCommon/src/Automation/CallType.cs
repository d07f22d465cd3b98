/*
 * Kinds of call, numbered 0 to 10 with no gaps; None is 0, so an unset CallType reads as None.
 */
namespace DrameNix.Common.Automation
{
    public enum CallType
    {
        None = 0,

        ShoutDown = 1,

        RingDown = 2,

        ClickToCall = 3,

        Intercom = 4,

        Group = 5,

        Hoot = 6,

        AudioBroadcast = 7,

        CloudDialTone = 8,

        TvAudio = 9,

        BoxOnCloudDialTone = 10
    }
}
