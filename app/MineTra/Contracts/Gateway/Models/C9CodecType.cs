namespace MineTra.Contracts.Gateway.Models
{
    /// <summary>
    /// The values match RTP payload type numbers; Opus and the L16 rates use the dynamic range.
    /// </summary>
    public enum C9CodecType
    {
        /// <summary>
        /// G711 mu-law.
        /// </summary>
        C9_PCMU=0,
        /// <summary>
        /// The value 9 is the static RTP payload type for G722.
        /// </summary>
        C9_G722=9,
        C9_L16_8k=107,
        C9_L16_16k=108,
        C9_Opus=120,

        // Members below are added from the callers: the codecs under the names the native bridge
        // uses.
        PCMU = C9_PCMU,
        G722 = C9_G722,
        PCM16_8000 = C9_L16_8k,
        PCM16_16000 = C9_L16_16k,
        OPUS = C9_Opus,
        Opus = C9_Opus,

        // Added from the callers: the gateway (015) names these same values so.
        G711_ULAW = C9_PCMU
    }
}
