/*
 * Outcome of parsing an activity record: none, update, or create.
 */
namespace DrameNix.Common.Components.ActivityRecord
{
    public enum CallRecordParseResult
    {
        None,
        Update,
        Create
    }
}
