// Stands in for C9Automation.Services.ActivityRecordMonitor.IActivityRecordManager, which the parts name but do not hold: written from its implementers and callers.
namespace C9Automation.Services.ActivityRecordMonitor
{
    public interface IActivityRecordManager
    {
    }
}
