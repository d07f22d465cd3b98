/*
 * Holds metadata for one recording: file name and extension, device, mute and neighbor-talk flags,
 * and receive and transmit noise and speech measurements.
 */
namespace DrameNix.Common.Models
{
    public class ExpectedRecordingData
    {
        /// <summary>
        /// Id and every measurement are nullable, so an absent value stays null instead of reading
        /// as zero; the bools lack that state and default to false.
        /// </summary>
        public int? Id { get; set; }
        public string Filename { get; set; }
        public string FileExtension { get; set; }
        public string C9Ref { get; set; }
        public bool ButtonMuted { get; set; }
        public string Device { get; set; }
        public bool GloballyMuted { get; set; }
        public bool HasNeighborTalk { get; set; }
        public int? NoiseDurationRxMs { get; set; }
        public int? NoiseDurationTxMs { get; set; }
        public int? PeakNoiseLevelRx { get; set; }
        public int? PeakNoiseLevelTx { get; set; }
        public int? PeakSpeechLevelRx { get; set; }
        public int? PeakSpeechLevelTx { get; set; }
        public int? PeakLevel { get; set; }
        public int? SizInBytes { get; set; }
        public int? SpeechDurationRxMs { get; set; }
        public int? SpeechDurationTxMs { get; set; }
        public bool HasUnknownError { get; set; }
    }
}
