// Stands in for the C9Logging.Contracts log history interface, which no part holds; written from
// LogHistoryService in Components/Logging and its callers.
using System.Collections.ObjectModel;

namespace C9Logging.Contracts
{
    /// <summary>
    /// The in-app history of log entries shown by the log monitor.
    /// </summary>
    public interface ILogHistoryService
    {
        ObservableCollection<LogEntry> LogEntries { get; }

        void AddLogEntry(LogEntry logEntry);

        void ClearLogEntries();

        void DisableLogLevel(LogLevel level);
    }
}
