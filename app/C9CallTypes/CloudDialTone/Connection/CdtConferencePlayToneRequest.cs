/*
 * Conference request that carries a tone file name and playback volume.
 */
namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtConferencePlayToneRequest : CdtConferenceRequestBase
    {
        public string FileName { get; set; }

        public double Volume { get; set; }
    }
}
