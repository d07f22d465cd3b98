/*
 * Recording storage targets, with Unset at -1 so that None takes 0.
 */
namespace DrameNix.Common.Models
{
    public enum RecordingStorage
    {
        Unset = -1,
        None,
        Cloud,
        Local,
        CloudAndLocal,
        Done
    }
}
