using DrameNix.Common.Components.ActivityRecord;
using System.Collections.Generic;

namespace DrameNix.Common.Components.RecordingIndicator
{
    /// <summary>
    /// Implements service that tracks progress of audio and attribute recordings being
    /// uploaded. Reports using the <see cref="RecordingIndicatorChanged"/> event to inform
    /// subscribers when there is a change based on this progress.
    /// 
    /// Reports two properties - <see cref="ProcessingUploadCount"/>
    /// and <see cref="PendingUploadCount"/>.
    ///     - ProcessingUploadCount: The total count of recorded audio files that are currently being
    ///         processed for upload. This is basically the count of calls that have ended and have
    ///         been retrieved from database, for which audio files are being compressed.
    ///     - PendingUploadCount: The total count of recorded audio files that are ready for upload
    ///         and awaiting their turn in the upload queue.
    /// </summary>
    public interface IRecordingIndicatorService
    {
        /// <summary>
        /// Both counts are recomputed from the file and call lists and reported through
        /// RecordingIndicatorChanged.
        /// </summary>
        int PendingUploadCount { get; }
        int ProcessingUploadCount { get; }
        string RecordingIndicatorToolTip { get; }
        /// <summary>
        /// Replaces the tracked set with the given file names.
        /// </summary>
        void SetRecordFileList(IEnumerable<string> fileNames);
        void SetRecordFileFromSo(string fileName);
        void RecordFileDeleted(string fileName);
        void SetCallRecordList(IEnumerable<string> fileNames);
        /// <summary>
        /// Moves a file from processing to pending upload.
        /// </summary>
        void SetReadyToUpload(string fileName);
        void MetadataProcessingFinished(string fileName);
        /// <summary>
        /// Seeds the state at logon from files on disk and the call records read from the database.
        /// </summary>
        void InitialiseListOnLogon (IEnumerable<string> fileNames,
                List<ICallRecord> rawCallRecordList);
        /// <summary>
        /// Keyed by file name.
        /// </summary>
        Dictionary<string, RecordingIndicatorDataState> GetRecordingFilesInProgress();
        bool ShowActivity { get; }
        /// <summary>
        /// True when the user should be warned that logging out now would leave uploads unfinished.
        /// </summary>
        bool WarnLogout { get; }
        event RecordingIndicatorChangedEventHandler RecordingIndicatorChanged;
        void LogOff();
    }

    /// <summary>
    /// Receives the same per-file dictionary as GetRecordingFilesInProgress.
    /// </summary>
    public delegate void RecordingIndicatorChangedEventHandler(Dictionary<string, RecordingIndicatorDataState> recordingData);
}
