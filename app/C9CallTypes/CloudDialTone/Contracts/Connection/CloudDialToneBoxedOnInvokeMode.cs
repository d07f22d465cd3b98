/*
 * Lists the ways a boxed-on item can be invoked, such as connecting, releasing, momentary press
 * and release, queueing, and switching to speakerphone.
 */
namespace C9CallTypes.CloudDialTone.Contracts.Connection
{
    public enum CloudDialToneBoxedOnInvokeMode
    {
        Automatic,

        Connect,

        Release,

        ReleaseBoxOn,

        Box,

        CallOver,

        Disconnect,

        Local,

        MomentaryPress,

        MomentaryRelease,

        Queued,

        ReleaseCall,

        ResumeBoxedOn,

        SpeakerPhone,

        Toggle,
    }
}
