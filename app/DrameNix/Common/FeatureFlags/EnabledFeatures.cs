namespace DrameNix.Common.FeatureFlags {
    /// <summary>
    /// Feature flags. Value zero must stay None, so a default value enables no feature.
    /// </summary>
    public enum EnabledFeatures {
        None, //zero is always None
        c9T10608,
        C9T10607
    }
}
