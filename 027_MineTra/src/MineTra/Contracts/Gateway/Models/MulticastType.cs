namespace MineTra.Contracts.Gateway.Models
{
    public enum MulticastType
    {
        /// <summary>
        /// Value 1 is unused; the numbers are explicit and must not be renumbered.
        /// </summary>
        None = 0,
        TvAudio = 2,
        HootListener = 3,
        HootTalker = 4
    }
}
