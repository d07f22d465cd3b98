/*
 * Declares access to recording metadata, looked up or deleted by file name or by id. Both delete
 * overloads return an int.
 */
using System.Collections.Generic;
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.ActivityRecord
{
    public interface IRecordingMetadataService
    {
        IEnumerable<RecordingMetadata> GetAllMetadata();
        int DeleteMetadata(string fileName);
        int DeleteMetadata(IEnumerable<long> ids);
        IList<RecordingMetadata> GetMetatadataByFile(string fileName);
        void AddToRecordingMetadata(CallRecordType crType, string arType, string notes, string username, string arSource);
        ICallRecord GetCallRecord(string fileName);
    }
}
