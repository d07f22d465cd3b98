/*
 * Extension methods that send a message and an optional exception to ErrorManager.Instance. Info,
 * warning and error each have their own method, and a level-based dispatcher picks one of them.
 * Each call passes logged as false and does nothing when the instance is null. The overloads
 * without an exception pass null through to the full versions.
 */
using System;
using NLog;

namespace DrameNix.Common.Components.Core
{
    using Common.ErrorHandling;

    public static class ErrorManagerExtension
    {
        public static void ErrorManagerInfo(this ILogger logger, Exception exception, string message)
        {
            ErrorManager.Instance?.RegisterInfo(message, exception, false);
        }

        public static void ErrorManagerInfo(this ILogger logger, string message)
        {
            logger.ErrorManagerInfo(null, message);
        }

        public static void ErrorManagerWarn(this ILogger logger, Exception exception, string message)
        {
            ErrorManager.Instance?.RegisterWarning(message, exception, false);
        }

        public static void ErrorManagerWarn(this ILogger logger, string message)
        {
            logger.ErrorManagerWarn(null, message);
        }

        public static void ErrorManagerError(this ILogger logger, Exception exception, string message)
        {
            ErrorManager.Instance?.RegisterError(message, exception, false);
        }

        public static void ErrorManagerError(this ILogger logger, string message)
        {
            logger.ErrorManagerError(null, message);
        }

        /// <summary>
        /// At most one branch matches. Fatal, Debug, Trace and any other level register nothing.
        /// </summary>
        public static void ErrorManagerLog(this ILogger logger, LogLevel logLevel, Exception exception, string message)
        {
            if (logLevel == LogLevel.Info)
            {
                logger.ErrorManagerInfo(exception, message);
            }

            if (logLevel == LogLevel.Warn)
            {
                logger.ErrorManagerWarn(exception, message);
            }

            if (logLevel == LogLevel.Error)
            {
                logger.ErrorManagerError(exception, message);
            }
        }

        public static void ErrorManagerLog(this ILogger logger, LogLevel logLevel, string message)
        {
            logger.ErrorManagerLog(logLevel, null, message);
        }
    }
}
