namespace MineTra.Contracts
{
    /// <summary>
    /// Noise reduction levels are ordered from Low (0) up to High (2).
    /// </summary>
    public enum NoiseReductionLevel
    {
        Low,
        Medium,
        High
    }
}
