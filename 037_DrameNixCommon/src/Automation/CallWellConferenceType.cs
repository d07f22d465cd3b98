/*
 * Marks a call well as conference or not; NonConference is 0, so it is the default.
 */
namespace DrameNix.Common.Automation
{
    public enum CallWellConferenceType
    {
        NonConference = 0,

        Conference = 1
    }
}
