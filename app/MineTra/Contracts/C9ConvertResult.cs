/*
 * Carries a conversion's success flag, its resulting bytes and its transmitted and received speech
 * durations.
 */
namespace MineTra.Contracts
{
    public class C9ConvertResult
    {
        public long TransmittedSpeechDuration { get; set; }
        public long ReceivedSpeechDuration { get; set; }
        public bool Success { get; set; }
        public byte[] Bytes { get; set; }
    }
}
