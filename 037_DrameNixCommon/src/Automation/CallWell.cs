/*
 * Call well positions; each WithDynamic member equals its plain counterpart plus three, e.g.
 * RightHandset 2 and RightHandsetWithDynamic 5.
 */
namespace DrameNix.Common.Automation
{
    public enum CallWell
    {
        LeftHandset = 0,

        Microphone = 1,

        RightHandset = 2,

        LeftHandsetWithDynamic = 3,

        MicrophoneWithDynamic = 4,

        RightHandsetWithDynamic = 5
    }
}
