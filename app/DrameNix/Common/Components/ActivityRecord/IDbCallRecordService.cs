/*
 * Disposable store of call records keyed by ucId and ts or by numeric id, with queries for upload,
 * by recording file, for incomplete records (all or per reference number) and for pending records.
 */
using System;
using System.Collections.Generic;

using DrameNix.Common.Models;

namespace DrameNix.Common.Components.ActivityRecord
{
    public interface IDbCallRecordService : IDisposable
    {
        ICallRecord TryGetCallRecord(string ucId, string ts);
        bool AddCallRecord(string c9RefNum, string ucId, string ts, bool readyForUpload, string recordingFile, UploadSource uploadSource, RecordingStorage recordingStorage);
        /// <summary>
        /// Arguments after id default to null, so callers name only those they pass; two strings
        /// plus a bool bind to the other overload instead.
        /// </summary>
        bool UpdateCallRecord(int id, bool? readyForUpload = null, string recordingFile = null, UploadSource? uploadSource = null);
        IEnumerable<ICallRecord> GetCallRecordsForUpload(bool isRecorded);
        void DeleteCallRecord(int callRecordId);
        void IncrementFailedAttempts(int callRecordId);
        IEnumerable<ICallRecord> TryGetCallRecordsForRecording(string fileName);
        IEnumerable<ICallRecord> GetIncompleteCallRecords();
        IEnumerable<ICallRecord> GetIncompleteCallRecords(string c9Ref);
        IEnumerable<ICallRecord> GetAllPendingCallRecords();
        bool UpdateCallRecord(string ucId, string ts, bool readyForUpload);
    }
}
