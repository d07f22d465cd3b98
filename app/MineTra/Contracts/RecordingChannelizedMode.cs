/*
 * Recording layout mode; None comes last, so its value is 2.
 */
namespace MineTra.Contracts
{
    public enum RecordingChannelizedMode
    {
        Channelized,
        MultiChannel,
        None,
    }
}
