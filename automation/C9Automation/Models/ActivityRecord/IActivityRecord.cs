// Stands in for C9Automation.Models.ActivityRecord.IActivityRecord, which the parts name but do not hold: written from its implementers and callers.
using System;
namespace C9Automation.Models.ActivityRecord
{
    public interface IActivityRecord
    {
        DateTime CreationDate { get; set; }
        Note Note { get; set; }
    }
}
