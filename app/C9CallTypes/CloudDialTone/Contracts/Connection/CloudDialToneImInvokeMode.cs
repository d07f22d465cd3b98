/*
 * Lists the three invoke modes for an IM leg: mute, unmute and drop.
 */
namespace C9CallTypes.CloudDialTone.Contracts.Connection
{
    public enum CloudDialToneImInvokeMode
    {
        Mute,

        Unmute,

        Drop,
    }
}
