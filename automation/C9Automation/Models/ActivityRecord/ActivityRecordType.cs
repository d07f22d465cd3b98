// Stands in for C9Automation.Models.ActivityRecord.ActivityRecordType, which the parts name but do not hold: the record types
// that the program writes after "type=" in its activity records (the call record, CDT, dynamic intercom, dial tone, hoot,
// intercom and shout-down records), which ActivityRecordMonitorService parses by name.
namespace C9Automation.Models.ActivityRecord
{
    public enum ActivityRecordType
    {
        cr,
        crCDT,
        crDICM,
        crDt,
        crHOOT,
        crICM,
        crSPK
    }
}
