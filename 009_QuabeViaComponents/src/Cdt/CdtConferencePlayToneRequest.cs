namespace QuabeVia.Components.Cdt
{
    public class CdtConferencePlayToneRequest : CdtConferenceRequestBase
    {
        // Audio file name, for example
        // "~/Media/Audio/LCR_01.salsa.pcm"
        // "Media/Audio/wrap-up/Dtmf.wav"
        public string FileName { get; set; }

        // Volume level in range 0 to 1, 0 as minimum and 1 as maximum.
        // 1 is default.
        public double Volume { get; set; }
    }
}
