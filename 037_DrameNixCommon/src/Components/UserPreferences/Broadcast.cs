/*
 * Holds the list of broadcast stream entries. Each entry is a flat record of channel, address,
 * port, stream type and codec values, and the attribute tags the container with "broadcast".
 */
using DrameNix.Common.Attributes;


namespace DrameNix.Common.Components.UserPreferences
{
    [UserPrefReflectionPath("broadcast")]
    public class Broadcast
    {
        public Broadcast()
        {
            // Starts as an empty array, so readers can loop over it without a null check unless a
            // setter later stores null.
            BroadcastStreams = new BroadcastStream[] { };
        }

        public BroadcastStream[] BroadcastStreams { get; set; }
    }

    public class BroadcastStream
    {
        public string ChannelName { get; set; }
        public string ChannelId { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public string StreamType { get; set; }
        public bool CanTransmit { get; set; }
        public string Codec { get; set; }
    }
}
