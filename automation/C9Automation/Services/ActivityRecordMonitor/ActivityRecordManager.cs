/*
 * Adds a lookup by username to the monitor service; it returns the matching monitor, or null when
 * that user is not being monitored.
 */
using C9Automation.Models.ActivityRecord;
using C9Automation.Services.ActivityRecordMonitor;
using System.Linq;

namespace C9Automation.Services.ActivityRecordMonitor
{
    public class ActivityRecordManager : ActivityRecordMonitorService, IActivityRecordManager
    {
        public IArMonitor GetActivityRecordsByUsername(string username)
        {
            return Records.FirstOrDefault(s => s.Username == username);
        }
    }
}
