// Stands in for the conversions between the contract LogLevel and NLog's level that LogService,
// LogEventBuilder and the logging configuration builders call.
namespace C9Logging.Contracts
{
    public static class LogLevelExtensions
    {
        /// <summary>
        /// Both types number their levels from Trace 0 to Off 6.
        /// </summary>
        public static NLog.LogLevel ToNLogLevel(this LogLevel level)
        {
            return NLog.LogLevel.FromOrdinal((int)level);
        }

        public static LogLevel FromNLogLevel(this NLog.LogLevel level)
        {
            return (LogLevel)level.Ordinal;
        }
    }
}
