/*
 * Holds an activity record's timestamp and unique identifier, both as strings.
 */
namespace DrameNix.Contracts.ActivityRecord {
    public interface IActivityRecordable {
        string ActivityRecordTimeStamp { get; set; }
        string ActivityRecordUniqueIdentifier { get; set; }
    }
}
