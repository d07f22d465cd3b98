// Stands in for C9Automation.Services.ActivityRecordMonitor.IArMonitor, which the parts name but do not hold: written from its implementers and callers.
using C9Automation.Models.ActivityRecord;
using System.Collections.Generic;
namespace C9Automation.Services.ActivityRecordMonitor
{
    public interface IArMonitor
    {
        List<IActivityRecord> ActivityRecords { get; set; }
        string FileName { get; }
        long LastKnownFileSize { get; set; }
        bool ResetArs { get; set; }
        string Username { get; set; }
    }
}
