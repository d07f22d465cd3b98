/*
 * Uploads notes of one activity record type to a URL and returns an upload result code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using DrameNix.Common.Models;

namespace DrameNix.Common.Components.ActivityRecord
{
    public interface IActivityRecordUploadService
    {
        Task<CallRecordUploadResult> UploadActivityRecords(string url, string arType, IEnumerable<string> arNotes, RecordingStorage recordingStorage);
    }
}
