/*
 * Fills a single NLog LogEventInfo through chained setters and returns it from Build without
 * sending it anywhere. Compared with LogEventBuilder, it also takes object keys, a format
 * provider, a message formatter and parameters. Build returns the same instance every time, so
 * setter calls made after Build also change an event that was already handed out.
 */
using NLog;
using System;
using System.Collections.Generic;
using C9Logging.Contracts;

namespace DrameNix.Common.Components.Logging
{
    public class LogEventInfoBuilder
    {
        private LogEventInfo _logEventInfo;

        public LogEventInfoBuilder()
        {
            _logEventInfo = new LogEventInfo();
        }

        public LogEventInfoBuilder Exception(Exception exception)
        {
            _logEventInfo.Exception = exception;
            return this;
        }

        public LogEventInfoBuilder FormatProvider(IFormatProvider formatProvider)
        {
            _logEventInfo.FormatProvider = formatProvider;
            return this;
        }

        public LogEventInfoBuilder Level(C9Logging.Contracts.LogLevel logLevel)
        {
            _logEventInfo.Level = logLevel.ToNLogLevel();
            return this;
        }

        public LogEventInfoBuilder Message(string message)
        {
            _logEventInfo.Message = message;
            return this;
        }

        public LogEventInfoBuilder MessageFormatter(LogMessageFormatter messageFormatter)
        {
            _logEventInfo.MessageFormatter = messageFormatter;
            return this;
        }

        /// <summary>
        /// Stores the array reference itself, so changes to the caller's array show up in the
        /// event.
        /// </summary>
        public LogEventInfoBuilder Parameters(object[] parameters)
        {
            _logEventInfo.Parameters = parameters;
            return this;
        }

        /// <summary>
        /// The indexer overwrites an existing key, so the last value set for a key wins.
        /// </summary>
        public LogEventInfoBuilder Property(object key, object value)
        {
            _logEventInfo.Properties[key] = value;
            return this;
        }
        /// <summary>
        /// Batch setting properties
        /// </summary>
        /// <param name="properties"></param>
        /// <returns></returns>
        public LogEventInfoBuilder Properties(Dictionary<object, object> properties)
        {
            // For duplicate keys the value that comes last wins. A null dictionary throws in the
            // foreach.
            foreach(var prop in properties)
            {
                _logEventInfo.Properties[prop.Key] = prop.Value;
            }
            return this;
        }
        public LogEventInfo Build()
        {
            return _logEventInfo;
        }
    }
}
