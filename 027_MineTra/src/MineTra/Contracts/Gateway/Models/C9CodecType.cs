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
        C9_Opus=120
    }
}
