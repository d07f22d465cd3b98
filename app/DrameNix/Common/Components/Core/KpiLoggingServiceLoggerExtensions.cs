using NLog;

namespace DrameNix.Common.Components.Core
{
    public static class KpiLoggingServiceLoggerExtensions
    {

        /// <summary>
        /// Generic KPI logging method - "KPI={message}"
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="message"></param>
        public static void LogKpi(this ILogger logger, string message)
        {
            // Example: LogKpi("login") logs "KPI=login" at Info level.
            logger.Info("KPI=" + message);
        }

        public static void LogKpi(this ILogger logger, string attribute, string oldValue, string newValue)
        {
            //customized line attribute={attribute} old_value={old_value} new_value={new_value}
            logger.Info("KPI=customized line attribute=" + attribute + " old_value=" + oldValue + " new_value=" + newValue);
        }
    }
}
