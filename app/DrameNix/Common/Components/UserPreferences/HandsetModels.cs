/*
 * Preference models read with Newtonsoft.Json. Broadcast lists multicast streams, Audio holds
 * handset and ringer device choices and audio processing settings, and Network holds voice DSCP
 * marking and the RTP port range. Only Broadcast carries a reflection path, "broadcast".
 */
namespace DrameNix.Common.Components.UserPreferences
{
    using DrameNix.Common.Attributes;
    using Newtonsoft.Json;
    using System.ComponentModel;
    [UserPrefReflectionPath("broadcast")]
    public class Broadcast
    {
        /// <summary>
        /// Starts with an empty array so BroadcastStreams is not null when the JSON omits it; an
        /// explicit JSON null can still replace it.
        /// </summary>
        public Broadcast()
        {
            BroadcastStreams = new BroadcastStream[] { };
        }

        public BroadcastStream[] BroadcastStreams { get; set; }
    }

    public class BroadcastStream
    {
        public string ChannelName { get; set; }
        /// <summary>
        /// UniquId
        /// </summary>
        public string ChannelId { get; set; }
        /// <summary>
        /// multicast IP address
        /// </summary>
        public string Ip { get; set; }
        /// <summary>
        /// multicast IP port
        /// </summary>
        public int Port { get; set; }
        public string StreamType { get; set; }

        public bool CanTransmit { get; set; }
        public string Codec { get; set; }
    }

    public class Audio
    {
        public string HsInputDevice { get; set; }
        public string HsOutputDevice { get; set; }
        /// <summary>
        /// The R-suffixed names are a second set of the same input and output device name and Guid
        /// settings.
        /// </summary>
        public string HsInputDeviceR { get; set; }
        public string HsOutputDeviceR { get; set; }
        public string HsInputDeviceGuid { get; set; }
        public string HsOutputDeviceGuid { get; set; }
        public string HsInputDeviceGuidR { get; set; }
        public string HsOutputDeviceGuidR { get; set; }
        public string RingerDevice { get; set; }
        public string HootDevice { get; set; }
        public int Aec { get; set; }
        public int Agc { get; set; }
        public int NoiseSuppression { get; set; }
        public int ExperimentalNs { get; set; }
        /// <summary>
        /// Bound to JSON keys spelled "hsInputDeviceWASAPI" and "hsOutputDeviceWASAPI".
        /// </summary>
        [JsonProperty(PropertyName = "hsInputDeviceWASAPI")]
        public int HsInputDeviceWasapi { get; set; }
        [JsonProperty(PropertyName = "hsOutputDeviceWASAPI")]
        public int HsOutputDeviceWasapi { get; set; }
        public int AecDelayCorrection { get; set; }
        public int AecMobile { get; set; }
        /// <summary>
        /// Reads as 90 when the key is absent, while a 0 that is present is kept.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(90)]
        public int SidetoneVolumePercent { get; set; }
        public int AecMode { get; set; }
    }

    public class Network
    {
        /// <summary>
        /// Bound to the key "voiceDSCP" and kept as a string; nothing here parses it.
        /// </summary>
        [JsonProperty(PropertyName = "voiceDSCP")]
        public string VoiceDscp { get; set; }
        public int RtpMinPort { get; set; }
        public int RtpMaxPort { get; set; }
        public int QosReport { get; set; }
    }
}
