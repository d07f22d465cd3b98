namespace DrameNix.Common{
    /// <summary>
    /// Values rise with severity from None to Error, so numeric comparisons follow severity order.
    /// </summary>
    public enum TraderLogLevel{
        None  = 0,
        Info  = 1,
        Warn  = 2,
        Error = 3
    }
}
