/*
 * Declares turning a recording queue item and its activity records into a call record through an
 * out parameter, uploading a record with file bytes, and deleting by ucId and ts.
 */
using DrameNix.Common.Models;
using System.Collections.Generic;

namespace QuabeVia.Components.ApiAnalytics
{
    public interface ICallRecordService
    {
        bool Process(RecordingFileQueueItem queueItem, List<UniversalActivityRecord> fileRecords, out CallRecordBase processedCallRecord);
        void Upload<T>(T callRecord, byte[] fileBytes) where T : CallRecordBase;
        void Delete(string ucId, string ts);
    }
}
