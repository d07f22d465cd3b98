/*
 * Disposable store of activity records, including universal activity records (UARs). Records are
 * written with AddV2 or AddToUar, looked up by ucId and ts, recording file, button reference or
 * unmatched state, and removed one at a time, in bulk or per call record.
 */
using System;
using System.Collections.Generic;

using DrameNix.Common.Components.Gateway.Models;
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.ActivityRecord
{
    // Summary:
    //     Interface for DbActivityRecordService.cs
    public interface IDbActivityRecordService : IDisposable
    {
        void AddV2(string user, string arType, string notes, RecordingStorage recordingStorage, string c9RefNum);
        void AddToUar(
            CallRecordType crType,
            string user,
            string arType,
            string arSource,
            string notes,
            IEnumerable<FarEndUserBase> endUsers,
            string connectionId,
            string buttonName,
            int buttonGroupId,
            IActivityRecordNotes metadataNotes = null);
        UniversalActivityRecord GetUarByFile(string fileName);
        IEnumerable<UniversalActivityRecord> GetUarsByFile(string fileName);
        IEnumerable<UniversalActivityRecord> GetAllUars();
        bool DeleteUar(string ucId, string ts);
        /// <summary>
        /// Bulk overload of DeleteUar: it takes a sequence of ids and returns an int, whereas the
        /// ucId and ts overload returns a bool.
        /// </summary>
        int DeleteUar(IEnumerable<long> ids);
        int DeleteShoutDownStarts();
        IEnumerable<UniversalActivityRecord> GetUAR(string ucId, string ts);
        long GetCount(string user);
        IEnumerable<UniversalActivityRecord> GetUarsWithFileName();
        /// <summary>
        /// Passes 20 as the limit when the caller gives no argument.
        /// </summary>
        IEnumerable<ActivityRecordEntity> GetLatestActivityRecords(int limit = 20);
        void UpdateActivityRecordTimeStamp(int id);
        IEnumerable<IActivityRecord> GetAllUnMatchedActivityRecords();
        void SetActivityRecordMatched(int activityRecordId);
        IEnumerable<IActivityRecord> GetAllArForCallRecord(string ucId, string ts, string user);
        void DeleteActivityRecordsForCallRecord(string ucId, string ts);
        bool Delete(int id);
        IEnumerable<IActivityRecord> GetAllArForButton(string c9Ref);
    }
}
