namespace DrameNix.Common{
    /// <summary>
    /// Values rise with severity from None to Error, so numeric comparisons follow severity order.
    /// </summary>
    public enum TraderLogLevel{
        None  = 0,
        Info  = 1,
        Warn  = 2,
        Error = 3,

        // Members below are added from the callers: the same levels under the names they use
        // (Debug is below Info, so it is not logged; Critical and Fatal log as errors).
        Low = Info,
        Medium = Warn,
        High = Error,
        Information = Info,
        Warning = Warn,
        Debug = None,
        Critical = Error,
        Fatal = Error
    }
}
