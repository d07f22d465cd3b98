namespace MineTra.Contracts
{
    /// <summary>
    /// None is last (value 2), so the default value 0 means Channelized.
    /// </summary>
    public enum RecordingChannelizedMode
    {
        Channelized,
        MultiChannel,
        None,

        // Added from the callers: the multichannel mode under the names the compliance records
        // use (each writes multiChannelRecording=true for it).
        FullyChannelized = MultiChannel,
        Multichannel = MultiChannel,
        Multi = MultiChannel
    }
}
