/*
 * Declares a store of call records: adding one, updating its readiness, recording file or upload
 * source, listing records by upload readiness, by c9Ref or by recording file name, looking one up
 * by ucId and ts, deleting one by id, and counting its failed upload attempts.
 */
using System.Collections.Generic;
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.ActivityRecord
{
    public interface IDbCallRecordService
    {
        bool AddCallRecord(string c9RefNum, string ucId, string ts, bool readyForUpload, string recordingFile, UploadSource uploadSource,
            RecordingStorage recordingStorage);

        /// <summary>
        /// In the implementation below, a null argument leaves its column as stored.
        /// </summary>
        bool UpdateCallRecord(int id, bool? readyForUpload, string recordingFile, UploadSource? UploadSource);
        bool UpdateCallRecord(string ucId, string ts, bool readyForUpload);

        IEnumerable<ICallRecord> GetCallRecordsForUpload(bool isRecorded);

        IEnumerable<ICallRecord> GetAllPendingCallRecords();

        IEnumerable<ICallRecord> GetIncompleteCallRecords();
        IEnumerable<ICallRecord> GetIncompleteCallRecords(string c9Ref);

        void DeleteCallRecord(int id);
        void IncrementFailedAttempts(int id);

        ICallRecord TryGetCallRecord(string ucId, string ts);
        IEnumerable<ICallRecord> TryGetCallRecordsForRecording(string fileName);
    }
}
