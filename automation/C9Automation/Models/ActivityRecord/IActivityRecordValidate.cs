// Stands in for C9Automation.Models.ActivityRecord.IActivityRecordValidate, which the parts name but do not hold: written from its implementers and callers.
namespace C9Automation.Models.ActivityRecord
{
    public interface IActivityRecordValidate
    {
    }
}
