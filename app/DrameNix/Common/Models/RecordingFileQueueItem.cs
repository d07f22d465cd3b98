/*
 * Tracks one recording waiting for upload, either as a file on disk or as bytes held in memory,
 * together with its durations, storage targets and failure state. A stored failure reason for each
 * target, cloud and local, lets callers tell whether that exact reason was already reported. The
 * last write time feeds an orphan check.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace DrameNix.Common.Models
{
    [DebuggerDisplay("Path={Path} UploadStatus={UploadStatus}")]
    public class RecordingFileQueueItem
    {
        /// <summary>
        /// Number of minutes after the last write before an item counts as orphaned; shared by all
        /// instances.
        /// </summary>
        private static int OrphanMinutesDelay = 10;

        public long Id { get; set; }

        public string Path { get; set; }

        public byte[] FileBytes { get; set; }

        public long MediaDurationMilliseconds { get; set; }

        public long TransmittedSpeechDuration { get; set; }

        public long ReceivedSpeechDuration { get; set; }

        public RecordingStorage UploadStatus { get; set; }

        public RecordingStorage RecordingStorage { get; set; }

        public DateTime LastFileWriteTime { get; set; }

        public DateTime FileCreationTimeUtc { get; set; }

        public string CloudUploadFailureReportedReason { get; set; }

        public string LocalUploadFailureReportedReason { get; set; }

        public int CloudUploadFailureCount { get; set; }

        public bool IsCloudUploadFailureReportedFor(string failureReason)
        {
            return RecordingFileQueueItem.IsFailureReported(this.CloudUploadFailureReportedReason, failureReason);
        }

        public bool IsLocalUploadFailureReportedFor(string failureReason)
        {
            return RecordingFileQueueItem.IsFailureReported(this.LocalUploadFailureReportedReason, failureReason);
        }

        /// <summary>
        /// A null or empty stored reason never matches, so nothing counts as reported until a
        /// reason is stored. The comparison is ordinal and case-sensitive, so "Timeout" does not
        /// match "timeout".
        /// </summary>
        private static bool IsFailureReported(string reportedReason, string failureReason)
        {
            return !string.IsNullOrEmpty(reportedReason) && string.Equals(reportedReason, failureReason, StringComparison.Ordinal);
        }

        /// <summary>
        /// Keeps only the file name, without its directory.
        /// </summary>
        public string LogPath => "FileName=" + System.IO.Path.GetFileName(this.Path);

        /// <summary>
        /// True when the file exists on disk or its bytes are in memory, so an item can still count
        /// as present after the file itself is gone.
        /// </summary>
        public bool FileExists()
        {
            return File.Exists(this.Path) || this.FileBytes != null;
        }

        /// <summary>
        /// For example, a last write at 12:00 counts as orphaned only once local time passes 12:10.
        /// The check uses local DateTime.Now, so LastFileWriteTime must be local time as well.
        /// </summary>
        public bool IsOrphanTimeOutReached()
        {
            return this.LastFileWriteTime + TimeSpan.FromMinutes((double)RecordingFileQueueItem.OrphanMinutesDelay) < DateTime.Now;
        }
    }
}
