/*
 * Represents one log entry from the transmit service. The entry is timestamped in UTC when it is
 * constructed, and ToNLogLevel maps its severity onto NLog levels.
 */
using System;
using NLog;

namespace C9RecordingTransmitContract
{
    public class TransmitLog
    {
        public TransmitLog(string message, LogType logType = LogType.Info, string fileName = null, Exception exception = null)
        {
            LogDate = DateTime.UtcNow;
            LogType = logType;
            Message = message;
            FileName = fileName;
            Message = message;
            Exception = exception;
        }

        public LogType LogType { get; set; }
        public DateTime LogDate { get; set; }
        public string FileName { get; set; }
        public string Message { get; set; }
        public Exception Exception { get; set; }

        /// <summary>
        /// Maps Info, Warning and Error one-to-one onto NLog's Info, Warn and Error.
        /// </summary>
        public LogLevel ToNLogLevel()
        {
            switch (LogType)
            {
                case LogType.Info:
                    return LogLevel.Info;
                case LogType.Warning:
                    return LogLevel.Warn;
                case LogType.Error:
                    return LogLevel.Error;
                default:
                    // Only reached by a LogType value outside its three defined members, for
                    // example (LogType)3 produced by a cast.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
