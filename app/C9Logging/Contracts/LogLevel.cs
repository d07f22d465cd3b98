// Stands in for the C9Logging.Contracts log level, which no part holds; written from its callers
// and from LogService and LogHistoryService in Components/Logging.
namespace C9Logging.Contracts
{
    /// <summary>
    /// Levels rise with severity from Trace to Fatal, in NLog's order; Off comes after Fatal.
    /// Warning and Verbose are other names some callers use for Warn and Trace.
    /// </summary>
    public enum LogLevel
    {
        Trace = 0,
        Debug = 1,
        Info = 2,
        Warn = 3,
        Error = 4,
        Fatal = 5,
        Off = 6,
        Warning = Warn,
        Verbose = Trace,
        // The audio items log device changes at Roll; NLog takes only its own ordinals, so it is
        // the info level.
        Roll = Info
    }
}
