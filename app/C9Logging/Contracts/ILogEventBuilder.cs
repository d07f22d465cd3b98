// Stands in for the C9Logging.Contracts event builder interface, which no part holds; written from
// LogEventBuilder in Components/Logging and its callers.
using System;
using System.Collections.Generic;

namespace C9Logging.Contracts
{
    /// <summary>
    /// Builds one log event step by step and logs it through the log service.
    /// </summary>
    public interface ILogEventBuilder
    {
        ILogEventBuilder Message(string message);

        ILogEventBuilder Exception(Exception exception);

        ILogEventBuilder Property(string key, string value);

        ILogEventBuilder Properties(Dictionary<string, string> properties);

        void Trace(params Loggers[] loggers);

        void Debug(params Loggers[] loggers);

        void Info(params Loggers[] loggers);

        void Warn(params Loggers[] loggers);

        void Error(params Loggers[] loggers);

        void Fatal(params Loggers[] loggers);

        void Kpi(params Loggers[] loggers);
    }
}
