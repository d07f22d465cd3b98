// Stands in for the C9Logging.Contracts log service interface, which no part holds; written from
// LogService in Components/Logging and its callers in every part.
using System;
using NLog;

namespace C9Logging.Contracts
{
    /// <summary>
    /// Writes log events to the named loggers, or to the Default logger when none is named, and
    /// keeps them in the log history.
    /// </summary>
    public interface ILogService
    {
        ILogHistoryService LogHistory { get; }

        long LogBatchSizeInBytes { get; set; }

        void OnLogin(string userName);

        void OnLogout();

        void SetLogEventProperty(string key, string value);

        void ClearLogEventProperties(params string[] keys);

        /// <summary>
        /// When no loggers are named, the params array arrives empty rather than null; only an
        /// explicit null argument gives null.
        /// </summary>
        void Log(LogEventInfo logEvent, params Loggers[] loggers);

        void Log(LogLevel level, string message, params Loggers[] loggers);

        void Log(Exception exception, LogLevel level, string message, params Loggers[] loggers);

        /// <summary>
        /// Trace(null) with no other argument matches both the string and the Exception overload
        /// and does not compile without a cast. The same holds for Debug, Info, Warn, Error and
        /// Fatal.
        /// </summary>
        void Trace(string message, params Loggers[] loggers);

        void Trace(Exception exception, string message, params Loggers[] loggers);

        /// <summary>
        /// Both argument orders of message and exception are declared, so either order compiles and
        /// binds to the matching overload.
        /// </summary>
        void Trace(string message, Exception exception, params Loggers[] loggers);

        void Trace(Exception exception, params Loggers[] loggers);

        void Debug(string message, params Loggers[] loggers);

        void Debug(Exception exception, string message, params Loggers[] loggers);

        void Debug(string message, Exception exception, params Loggers[] loggers);

        void Debug(Exception exception, params Loggers[] loggers);

        void Info(string message, params Loggers[] loggers);

        void Info(Exception exception, string message, params Loggers[] loggers);

        void Info(string message, Exception exception, params Loggers[] loggers);

        void Info(Exception exception, params Loggers[] loggers);

        void Warn(string message, params Loggers[] loggers);

        void Warn(Exception exception, string message, params Loggers[] loggers);

        void Warn(string message, Exception exception, params Loggers[] loggers);

        void Warn(Exception exception, params Loggers[] loggers);

        void Error(string message, params Loggers[] loggers);

        void Error(Exception exception, string message, params Loggers[] loggers);

        void Error(string message, Exception exception, params Loggers[] loggers);

        void Error(Exception exception, params Loggers[] loggers);

        void Fatal(string message, params Loggers[] loggers);

        void Fatal(Exception exception, string message, params Loggers[] loggers);

        void Fatal(string message, Exception exception, params Loggers[] loggers);

        void Fatal(Exception exception, params Loggers[] loggers);

        void Kpi(string message, params Loggers[] loggers);

        /// <summary>
        /// Kpi with exactly two strings does not compile: a second string cannot bind to the
        /// Loggers array, and this overload needs three strings.
        /// </summary>
        void Kpi(string attribute, string oldValue, string newValue, params Loggers[] loggers);

        /// <summary>
        /// The contract itself places no order on minLevel and maxLevel.
        /// </summary>
        void SetLoggingLevels(LogLevel minLevel, LogLevel maxLevel, params Loggers[] loggers);

        bool IsTraceEnabled(params Loggers[] loggers);

        LogLevel MinLogLevel(params Loggers[] loggers);

        LogLevel MaxLogLevel(params Loggers[] loggers);
    }
}
