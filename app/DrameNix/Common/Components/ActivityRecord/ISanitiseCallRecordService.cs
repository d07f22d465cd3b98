/*
 * Single operation that sanitises stored call records.
 */
namespace DrameNix.Common.Components.ActivityRecord
{
    public interface ISanitiseCallRecordService
    {
        void Sanitise();
    }
}
