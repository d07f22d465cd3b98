/*
 * Keeps a bounded, observable history of log entries for display, along with per-level counts and
 * derived flags that a bound view can watch. Callers pass entries to AddLogEntry, which filters
 * them through the per-level enable map and queues the list change on the dispatcher, so the
 * collection and the counts are changed only inside dispatcher operations. Each per-level count
 * setter raises change notification, updates its Has flag and recomputes one of three group
 * totals, whose setters in turn update the plural Has flags. Changing which levels are enabled
 * rebuilds the list by clearing it and re-adding the stored entries through the same filter.
 */
using DrameNix.Common.DispatcherProvider;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using C9Logging.Contracts;

namespace DrameNix.Common.Components.Logging
{
    public class LogHistoryService : BindableBase, ILogHistoryService
    {
        public virtual object SyncRoot { get; } = new object();

        /// <summary>
        /// Bound views observe this collection; this class changes it only inside dispatcher
        /// callbacks.
        /// </summary>
        public ObservableCollection<LogEntry> LogEntries { get { return _logEntries; } }

        private readonly IDispatcherProvider _dispatcherProvider;
        /// <summary>
        /// Per-level filter read by AddLogEntry; all six levels start enabled. Only these six keys
        /// exist, so looking up any other level, such as Off, throws KeyNotFoundException.
        /// </summary>
        private Dictionary<LogLevel, bool> _logLevelEnabled = new Dictionary<LogLevel, bool>()
        {
            { LogLevel.Trace, true },
            { LogLevel.Debug, true },
            { LogLevel.Info, true },
            { LogLevel.Warn, true },
            { LogLevel.Error, true },
            { LogLevel.Fatal, true }
        };

        /// <summary>
        /// Each flag is true while the matching per-level count is above zero; only the count
        /// setters assign them.
        /// </summary>
        public bool HasTrace { get { return _hasTrace; } private set { if (_hasTrace != value) { SetProperty(ref _hasTrace, value); } } } private bool _hasTrace;
        public bool HasDebug { get { return _hasDebug; } private set { if (_hasDebug != value) { SetProperty(ref _hasDebug, value); } } } private bool _hasDebug;
        public bool HasInfo { get { return _hasInfo; } private set { if (_hasInfo != value) { SetProperty(ref _hasInfo, value); } } } private bool _hasInfo;
        public bool HasWarn { get { return _hasWarn; } private set { if (_hasWarn != value) { SetProperty(ref _hasWarn, value); } } } private bool _hasWarn;
        public bool HasError { get { return _hasError; } private set { if (_hasError != value) { SetProperty(ref _hasError, value); } } } private bool _hasError;
        public bool HasFatal { get { return _hasFatal; } private set { if (_hasFatal != value) { SetProperty(ref _hasFatal, value); } } } private bool _hasFatal;

        /// <summary>
        /// Group flags follow the group totals: Infos covers Trace, Debug and Info, Warns covers
        /// Warn, and Errors covers Error and Fatal.
        /// </summary>
        public bool HasInfos { get { return _hasInfos; } private set { if (_hasInfos != value) { SetProperty(ref _hasInfos, value); } } } private bool _hasInfos;
        public bool HasWarns { get { return _hasWarns; } private set { if (_hasWarns != value) { SetProperty(ref _hasWarns, value); } } } private bool _hasWarns;
        public bool HasErrors { get { return _hasErrors; } private set { if (_hasErrors != value) { SetProperty(ref _hasErrors, value); } } } private bool _hasErrors;

        /// <summary>
        /// Cap on stored entries. Once it is reached, AddLogEntry drops the oldest entries before
        /// adding, so with the default cap and 100 stored entries, each add removes one. Lowering
        /// the cap takes effect on the next add: with 100 stored and a cap of 98, three are
        /// removed, leaving 97, and the add brings it back to 98.
        /// </summary>
        public int MaxLogEntryCount { get; set; } = 100;

        public int TraceCount
        {
            get { return _traceCount; }
            private set
            {
                // A real change updates the field, HasTrace and the Infos total together. Example:
                // with 2 trace, 1 debug and 3 info entries, InfosCount becomes 6 and HasInfos is
                // true.
                if (_traceCount != value)
                {
                    SetProperty(ref _traceCount, value);
                    HasTrace = value > 0;
                    InfosCount = _traceCount + _debugCount + _infoCount;
                }
            }
        }
        private int _traceCount;

        public int DebugCount
        {
            get { return _debugCount; }
            private set
            {
                if (_debugCount != value)
                {
                    SetProperty(ref _debugCount, value);
                    HasDebug = value > 0;
                    InfosCount = _traceCount + _debugCount + _infoCount;
                }
            }
        }
        private int _debugCount;

        public int InfoCount
        {
            get { return _infoCount; }
            private set
            {
                if (_infoCount != value)
                {
                    SetProperty(ref _infoCount, value);
                    HasInfo = value > 0;
                    InfosCount = _traceCount + _debugCount + _infoCount;
                }
            }
        }
        private int _infoCount;

        public int WarnCount
        {
            get { return _warnCount; }
            private set
            {
                // Warnings form a group of their own, so WarnsCount just mirrors this count.
                if (_warnCount != value)
                {
                    SetProperty(ref _warnCount, value);
                    HasWarn = value > 0;
                    WarnsCount = _warnCount;
                }
            }
        }
        private int _warnCount;

        public int ErrorCount
        {
            get { return _errorCount; }
            private set
            {
                // Error and Fatal share the Errors total, so both setters recompute the same sum
                // from the backing fields.
                if (_errorCount != value)
                {
                    SetProperty(ref _errorCount, value);
                    HasError = value > 0;
                    ErrorsCount = _errorCount + _fatalCount;
                }
            }
        }
        private int _errorCount;

        public int FatalCount
        {
            get { return _fatalCount; }
            private set
            {
                if (_fatalCount != value)
                {
                    SetProperty(ref _fatalCount, value);
                    HasFatal = value > 0;
                    ErrorsCount = _errorCount + _fatalCount;
                }
            }
        }
        private int _fatalCount;

        public int InfosCount
        {
            get { return _infosCount; }
            private set
            {
                // Group totals are set only by the per-level setters. Each passes the sum read
                // from the backing fields after its own field has changed.
                if (_infosCount != value)
                {
                    SetProperty(ref _infosCount, value);
                    HasInfos = value > 0;
                }
            }
        }
        private int _infosCount;

        public int WarnsCount
        {
            get { return _warnsCount; }
            private set
            {
                if (_warnsCount != value)
                {
                    SetProperty(ref _warnsCount, value);
                    HasWarns = value > 0;
                }
            }
        }
        private int _warnsCount;

        public int ErrorsCount
        {
            get { return _errorsCount; }
            private set
            {
                if (_errorsCount != value)
                {
                    SetProperty(ref _errorsCount, value);
                    HasErrors = value > 0;
                }
            }
        }
        private int _errorsCount;

        private ObservableCollection<LogEntry> _logEntries = new ObservableCollection<LogEntry>();

        public LogHistoryService(IDispatcherProvider dispatcherProvider)
        {
            _dispatcherProvider = dispatcherProvider;
        }

        public void AddLogEntry(LogEntry logEntry)
        {
            // The filter is read on the calling thread when the call is made. An entry of a
            // disabled level is discarded and never counted.
            if (_logLevelEnabled[logEntry.Level])
            {
                // The change is queued rather than run inline, so the entry may not yet be in
                // LogEntries when this method returns.
                _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Trims the oldest entries first and decrements each removed entry's level
                    // count, so the counts keep matching the list.
                    while (_logEntries.Count >= MaxLogEntryCount)
                    {
                        LogLevelCountDecrement(_logEntries[0].Level);
                        _logEntries.RemoveAt(0);
                    }

                    _logEntries.Add(logEntry);
                    LogLevelCountIncrement(logEntry.Level);
                }));
            }
        }
        public void ClearLogEntries()
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Each count is zeroed through its setter, so the Has flags and group totals reset
                // too. The totals pass through intermediate values along the way.
                _logEntries.Clear();
                TraceCount = 0;
                DebugCount = 0;
                InfoCount = 0;
                WarnCount = 0;
                ErrorCount = 0;
                FatalCount = 0;
            }));
        }
        public void EnableLogLevel(LogLevel level)
        {
            // Off has no key in the enable map and is rejected here.
            if (level == LogLevel.Off)
            {
                throw new System.ArgumentOutOfRangeException("level");
            }

            // Nothing is rebuilt when the level is already enabled. Entries of this level that
            // were discarded while it was off are not recovered; the rebuild only refilters what
            // is still stored.
            if (!_logLevelEnabled[level])
            {
                _logLevelEnabled[level] = true;

                CleanLogEntries();
            }
        }
        public void DisableLogLevel(LogLevel level)
        {
            if (level == LogLevel.Off)
            {
                throw new System.ArgumentOutOfRangeException("level");
            }

            // Disabling triggers a rebuild, which drops stored entries of this level from the list
            // and from its counts.
            if (_logLevelEnabled[level])
            {
                _logLevelEnabled[level] = false;

                CleanLogEntries();
            }
        }
        public void SetLoggingLevels(LogLevel minLevel, LogLevel maxLevel)
        {
            // The order check comes before the Off checks, so a reversed pair is reported as
            // ArgumentException first.
            if (minLevel > maxLevel)
            {
                throw new System.ArgumentException("min log level must not be greater than max log level");
            }

            if (minLevel == LogLevel.Off)
            {
                throw new System.ArgumentOutOfRangeException("minLevel");
            }

            if (maxLevel == LogLevel.Off)
            {
                throw new System.ArgumentOutOfRangeException("maxLevel");
            }

            // Walks the six levels by numeric value, which relies on Trace through Fatal being
            // consecutive. Example: minLevel Debug and maxLevel Error leave Trace and Fatal
            // disabled and enable Debug, Info, Warn and Error.
            for (LogLevel level = LogLevel.Trace; level <= LogLevel.Fatal; level += 1)
            {
                if (level < minLevel)
                {
                    _logLevelEnabled[level] = false;
                }
                else if (level <= maxLevel)
                {
                    _logLevelEnabled[level] = true;
                }
                else
                {
                    _logLevelEnabled[level] = false;
                }
            }

            // Unlike the single-level methods, this always rebuilds, even when no setting changed.
            CleanLogEntries();
        }

        private void CleanLogEntries()
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The snapshot is taken inside the dispatcher operation, so it includes entries
                // whose adds were queued before this rebuild ran.
                Collection<LogEntry> logEntries = new Collection<LogEntry>(_logEntries);

                // ClearLogEntries and each AddLogEntry queue their own dispatcher operations, so
                // the clear and the re-adds run later as separate operations, not inside this one.
                // The re-adds pass through the enable map and the cap as they stand at that point.
                ClearLogEntries();

                foreach (LogEntry logEntry in logEntries)
                {
                    AddLogEntry(logEntry);
                }
            }));
        }
        private void RemoveFirstEntryAtLogLevel(params LogLevel[] levels)
        {
            // Finds the oldest entry whose level is in levels. First throws
            // InvalidOperationException when no entry matches, which includes the case where
            // levels is empty.
            LogEntry logEntry = _logEntries.First(le => { foreach (LogLevel level in levels) { if (le.Level == level) { return true; } } return false; } );
            // The count is decremented before removal, the same way the trimming in AddLogEntry
            // does it.
            LogLevelCountDecrement(logEntry.Level);
            _logEntries.Remove(logEntry);
        }
        private void RemoveFirstEntry()
        {
            // Needs a non-empty list. Like the trimming in AddLogEntry, the entry's level count
            // drops before the entry leaves the list.
            LogLevelCountDecrement(_logEntries[0].Level);
            _logEntries.RemoveAt(0);
        }

        private void LogLevelCountIncrement(LogLevel logLevel)
        {
            // Each increment goes through a setter, so the flags and group totals update with it.
            // Levels outside the six cases, such as Off, leave every count unchanged.
            switch (logLevel)
            {
                #region Standard

                case LogLevel.Trace:
                    {
                        TraceCount += 1;
                        break;
                    }
                case LogLevel.Debug:
                    {
                        DebugCount += 1;
                        break;
                    }
                case LogLevel.Info:
                    {
                        InfoCount += 1;
                        break;
                    }
                case LogLevel.Warn:
                    {
                        WarnCount += 1;
                        break;
                    }
                case LogLevel.Error:
                    {
                        ErrorCount += 1;
                        break;
                    }
                case LogLevel.Fatal:
                    {
                        FatalCount += 1;
                        break;
                    }

                #endregion Standard
            }
        }
        private void LogLevelCountDecrement(LogLevel logLevel)
        {
            // Mirrors the increment: each decrement updates flags and totals through the setters,
            // and other levels are ignored.
            switch (logLevel)
            {
                #region Standard

                case LogLevel.Trace:
                    {
                        TraceCount -= 1;
                        break;
                    }
                case LogLevel.Debug:
                    {
                        DebugCount -= 1;
                        break;
                    }
                case LogLevel.Info:
                    {
                        InfoCount -= 1;
                        break;
                    }
                case LogLevel.Warn:
                    {
                        WarnCount -= 1;
                        break;
                    }
                case LogLevel.Error:
                    {
                        ErrorCount -= 1;
                        break;
                    }
                case LogLevel.Fatal:
                    {
                        FatalCount -= 1;
                        break;
                    }

                #endregion Standard
            }
        }
    }
}
