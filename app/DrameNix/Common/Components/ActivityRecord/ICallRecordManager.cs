/*
 * Manages call records over a login session: parses activity records and reports none, update or
 * create, processes queued recordings, and lists pending records.
 */
using System.Collections.Generic;

using DrameNix.Common.Models;

namespace DrameNix.Common.Components.ActivityRecord
{
    public interface ICallRecordManager
    {
        void OnLogin();

        System.Threading.Tasks.Task OnLogOff();

        CallRecordParseResult ParseActivityRecord(IActivityRecord activityRecord);

        CallRecordUploadResult ProcessRecording(RecordingFileQueueItem recording);

        bool SetCallRecordsUploadSourceToCallRecord(string recordingFile);

        IEnumerable<ICallRecord> GetAllPendingCallRecords();
    }
}
