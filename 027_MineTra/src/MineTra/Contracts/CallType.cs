namespace MineTra.Contracts
{
    public enum CallType
    {
        /// <summary>
        /// None is 0, the value of an unset call type.
        /// </summary>
        None,
        ShoutDown,
        RingDown,
        Pbx,
        Intercom,
        Group,
        NonMulticastHoot,
        AudioBroadcast,
        CloudDialTone,
        TvAudio,
        BoxOnCloudDialTone,
    }
}
