// Stands in for RecordingIndicatorService, which no part holds (009's VoiceRecordingModule registers it):
// written from IRecordingIndicatorService and its callers. A recording is known by its file name without
// path or extension, since the callers name the same recording by its .c9w path, its queue path or the
// file name on its call record.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrameNix.Common.Components.ActivityRecord;

namespace DrameNix.Common.Components.RecordingIndicator
{
    /// <summary>
    /// Tracks recordings by a case-insensitive key (the file name without directory or extension)
    /// in four sets. A recording is tracked while its key is in the record-file set or the
    /// call-record set. The ready and finished sets only mark a status for keys that are also
    /// tracked. Each mutator changes the sets under one lock, releases it, and then raises
    /// RecordingIndicatorChanged. The event carries a fresh snapshot from
    /// GetRecordingFilesInProgress, which takes the lock again.
    /// </summary>
    public class RecordingIndicatorService : IRecordingIndicatorService
    {
        /// <summary>
        /// Percentage reported for a key that is ready but not finished; a finished key reports
        /// FinishedPercentage whether or not it was ever marked ready.
        /// </summary>
        private const int ReadyPercentage = 50;
        private const int FinishedPercentage = 100;

        /// <summary>
        /// Guards all four sets; the two non-readonly sets are replaced wholesale rather than
        /// mutated, so every read of them must also hold this lock.
        /// </summary>
        private readonly object _lock = new object();
        private HashSet<string> _recordFiles = NewSet();
        private HashSet<string> _callRecordFiles = NewSet();
        private readonly HashSet<string> _readyFiles = NewSet();
        private readonly HashSet<string> _finishedFiles = NewSet();

        public event RecordingIndicatorChangedEventHandler RecordingIndicatorChanged;

        public int PendingUploadCount
        {
            // Pending means tracked, ready and not finished. For example, tracked {a, b, c}, ready
            // {a, b} and finished {b} gives 1 (a); the same state gives a processing count of 1
            // (c).
            get { lock (_lock) return Tracked().Count(f => _readyFiles.Contains(f) && !_finishedFiles.Contains(f)); }
        }

        public int ProcessingUploadCount
        {
            // Processing means tracked but neither ready nor finished, so the two counts together
            // equal the tracked keys not yet finished.
            get { lock (_lock) return Tracked().Count(f => !_readyFiles.Contains(f) && !_finishedFiles.Contains(f)); }
        }

        /// <summary>
        /// Each count takes the lock separately, so a change landing between the two reads can make
        /// them describe different states.
        /// </summary>
        public string RecordingIndicatorToolTip => $"Processing: {ProcessingUploadCount}, pending upload: {PendingUploadCount}";

        public bool ShowActivity => ProcessingUploadCount + PendingUploadCount > 0;

        public bool WarnLogout => ShowActivity;

        public void SetRecordFileList(IEnumerable<string> fileNames)
        {
            // Null or empty names are dropped and each remaining name is reduced to its key; the
            // ready and finished flags are kept, so they apply again if the same key returns.
            lock (_lock) _recordFiles = NewSet(fileNames);
            OnChanged();
        }

        public void SetRecordFileFromSo(string fileName)
        {
            // Returning early means no event is raised for an empty name.
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            lock (_lock) _recordFiles.Add(Key(fileName));
            OnChanged();
        }

        public void RecordFileDeleted(string fileName)
        {
            // For example, a directory path ending in abc.c9w and the bare name ABC both reduce to
            // the same set entry, since the sets compare ignoring case.
            var key = Key(fileName);
            lock (_lock)
            {
                _recordFiles.Remove(key);
                _callRecordFiles.Remove(key);
                _readyFiles.Remove(key);
                _finishedFiles.Remove(key);
            }
            OnChanged();
        }

        public void SetCallRecordList(IEnumerable<string> fileNames)
        {
            lock (_lock) _callRecordFiles = NewSet(fileNames);
            OnChanged();
        }

        public void SetReadyToUpload(string fileName)
        {
            // Marking alone does not track the key; it counts toward PendingUploadCount only once
            // the key is also in a record set.
            lock (_lock) _readyFiles.Add(Key(fileName));
            OnChanged();
        }

        public void MetadataProcessingFinished(string fileName)
        {
            lock (_lock) _finishedFiles.Add(Key(fileName));
            OnChanged();
        }

        public void InitialiseListOnLogon(IEnumerable<string> fileNames, List<ICallRecord> rawCallRecordList)
        {
            // All four sets are rebuilt inside one lock, so no reader sees a partly initialised
            // state.
            lock (_lock)
            {
                _recordFiles = NewSet(fileNames);
                _callRecordFiles = NewSet(rawCallRecordList.Select(cr => cr.RecordingFile));
                _readyFiles.Clear();
                // _readyFiles is readonly, so it is cleared and refilled from the call records
                // flagged ReadyForUpload instead of being replaced.
                _readyFiles.UnionWith(NewSet(rawCallRecordList.Where(cr => cr.ReadyForUpload).Select(cr => cr.RecordingFile)));
                _finishedFiles.Clear();
            }
            OnChanged();
        }

        public Dictionary<string, RecordingIndicatorDataState> GetRecordingFilesInProgress()
        {
            lock (_lock)
            {
                // Yields one entry per tracked key: 100 if finished, otherwise 50 if ready,
                // otherwise 0. The result is a new dictionary that later changes to the sets do
                // not alter.
                return Tracked().ToDictionary(f => f, f => new RecordingIndicatorDataState
                {
                    Percentage = _finishedFiles.Contains(f) ? FinishedPercentage : _readyFiles.Contains(f) ? ReadyPercentage : 0,
                    IsProcessingFinished = _finishedFiles.Contains(f)
                });
            }
        }

        public void LogOff()
        {
            lock (_lock)
            {
                _recordFiles.Clear();
                _callRecordFiles.Clear();
                _readyFiles.Clear();
                _finishedFiles.Clear();
            }
            OnChanged();
        }

        private void OnChanged()
        {
            // Runs after the lock is released and builds its snapshot under a fresh lock; with no
            // subscribers, nothing is built.
            RecordingIndicatorChanged?.Invoke(GetRecordingFilesInProgress());
        }

        /// <summary>
        /// The union is evaluated lazily, so callers must hold _lock and consume the result before
        /// releasing it, as Count and ToDictionary do.
        /// </summary>
        private IEnumerable<string> Tracked() => _recordFiles.Union(_callRecordFiles);

        private static string Key(string fileName) => Path.GetFileNameWithoutExtension(fileName);

        private static HashSet<string> NewSet(IEnumerable<string> fileNames = null)
        {
            // A null input gives an empty set; null or empty names are skipped before keying, and
            // the comparer ignores case.
            return new HashSet<string>((fileNames ?? Enumerable.Empty<string>()).Where(f => !string.IsNullOrEmpty(f)).Select(Key), StringComparer.OrdinalIgnoreCase);
        }
    }
}
