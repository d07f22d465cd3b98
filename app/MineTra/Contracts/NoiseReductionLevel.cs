namespace MineTra.Contracts
{
    /// <summary>
    /// Noise reduction levels are ordered from Low (0) up to High (2).
    /// </summary>
    public enum NoiseReductionLevel
    {
        Low,
        Medium,
        High,

        // The names the settings, the audio profile and the diagnostics use: the wizard offers
        // Off and Normal, and High where the media service supports it; a level it does not
        // support falls back to 1.
        Off = Low,
        NoiseReductionOff = Low,
        Normal = Medium,
        Standard = Medium,
        HIGH = High,
        Maximum = High
    }
}
