// Stands in for the C9Logging.Contracts log history entry, which no part holds; written from
// LogService, LogHistoryService and the log monitor, which lists and copies entries as text.
using System;
using NLog;

namespace C9Logging.Contracts
{
    /// <summary>
    /// One entry of the log history. The values are taken when the entry is made, because the
    /// service may go on changing the event afterwards.
    /// </summary>
    public class LogEntry
    {
        private readonly DateTime _timeStamp;
        private readonly string _levelName;
        private readonly string _message;
        private readonly Exception _exception;

        public LogEntry(LogEventInfo logEvent)
        {
            _timeStamp = logEvent.TimeStamp;
            _levelName = logEvent.Level.Name;
            _message = logEvent.FormattedMessage;
            _exception = logEvent.Exception;
            Level = logEvent.Level.FromNLogLevel();
        }

        public LogLevel Level { get; }

        /// <summary>
        /// The text the log monitor shows and copies, in the order of the file logs' columns.
        /// </summary>
        public override string ToString()
        {
            string text = _timeStamp.ToString("yyyy-MM-dd HH:mm:ss.ffff") + "|" + _levelName.ToUpper() + "|" + _message;
            return _exception == null ? text : text + "|" + _exception;
        }
    }
}
