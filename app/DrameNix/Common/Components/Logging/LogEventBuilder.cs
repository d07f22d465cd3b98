/*
 * Collects one NLog LogEventInfo through chained setters and sends it to ILogService together with
 * the chosen loggers. Log() keeps whatever level Level() set. Trace through Fatal overwrite the
 * level first. Kpi forces Info and moves the message into a "KPI" property. Every send goes
 * through LogServiceLog, which fills in caller info when none is present and passes the same event
 * object to the log service. The builder holds a single event, so a second terminal call sends
 * that same object again.
 */
using C9Logging.Contracts;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NLog;
using LogLevel = NLog.LogLevel;

namespace DrameNix.Common.Components.Logging
{
    public class LogEventBuilder : ILogEventBuilder
    {
        private ILogService _logService;
        private LogEventInfo _logEventInfo;

        public LogEventBuilder(ILogService logService)
        {
            _logService = logService;
            _logEventInfo = new LogEventInfo();
        }

        public ILogEventBuilder Level(C9Logging.Contracts.LogLevel logLevel)
        {
            // Converts the contract level to NLog's own level through the ToNLogLevel extension.
            _logEventInfo.Level = logLevel.ToNLogLevel();
            return this;
        }

        public ILogEventBuilder Message(string message)
        {
            _logEventInfo.Message = message;
            return this;
        }

        public ILogEventBuilder Exception(Exception exception)
        {
            _logEventInfo.Exception = exception;
            return this;
        }

        public ILogEventBuilder Property(string key, string value)
        {
            // The indexer overwrites an existing key instead of throwing, so the last value set
            // for a key wins.
            _logEventInfo.Properties[key] = value;
            return this;
        }

        /// <summary>
        /// Batch setting properties
        /// </summary>
        public ILogEventBuilder Properties(Dictionary<string, string> properties)
        {
            // Later entries replace earlier values for the same key. A null dictionary throws in
            // the foreach.
            foreach (var prop in properties)
            {
                _logEventInfo.Properties[prop.Key] = prop.Value;
            }
            return this;
        }

        public bool HasProperties()
        {
            return _logEventInfo.HasProperties;
        }

        /// <summary>
        /// Every public send method calls this directly. The frame depth used below depends on that
        /// single level of nesting.
        /// </summary>
        private void LogServiceLog(params Loggers[] loggers)
        {
            // Caller info is filled in only if the event has none yet, so any info already present
            // is kept.
            if (!_logEventInfo.HasStackTrace)
            {
                // Frame 0 is this method and frame 1 is the public send method, so frame 2 is the
                // code that called Trace, Log and so on. File name and line number come back empty
                // when no debug symbols are available.
                var frame = new StackFrame(2);
                _logEventInfo.SetCallerInfo(frame.GetMethod()?.DeclaringType?.Name, frame.GetMethod()?.Name, frame.GetFileName(), frame.GetFileLineNumber());
            }
            // With no log service, the event is built and then dropped without error.
            _logService?.Log(_logEventInfo, loggers);
        }

        public void Log(params Loggers[] loggers)
        {
            LogServiceLog(loggers);
        }

        public void Trace(params Loggers[] loggers)
        {
            // Overrides any level set earlier through Level().
            _logEventInfo.Level = LogLevel.Trace;
            LogServiceLog(loggers);
        }

        public void Debug(params Loggers[] loggers)
        {
            _logEventInfo.Level = LogLevel.Debug;
            LogServiceLog(loggers);
        }

        public void Info(params Loggers[] loggers)
        {
            _logEventInfo.Level = LogLevel.Info;
            LogServiceLog(loggers);
        }

        public void Warn(params Loggers[] loggers)
        {
            _logEventInfo.Level = LogLevel.Warn;
            LogServiceLog(loggers);
        }

        public void Error(params Loggers[] loggers)
        {
            _logEventInfo.Level = LogLevel.Error;
            LogServiceLog(loggers);
        }

        public void Fatal(params Loggers[] loggers)
        {
            _logEventInfo.Level = LogLevel.Fatal;
            LogServiceLog(loggers);
        }

        public void Kpi(params Loggers[] loggers)
        {
            _logEventInfo.Level = LogLevel.Info;
            // Uses Add instead of the indexer used by Property(), so an existing "KPI" key is not
            // silently replaced. For example, Message("login=3s").Kpi() sends "KPI message" with
            // KPI="login=3s".
            _logEventInfo.Properties.Add("KPI", _logEventInfo.Message);
            _logEventInfo.Message = "KPI message";
            LogServiceLog(loggers);
        }
    }
}
