/*
 * Marks an intercom popup as for a new or ongoing call; NewCall is 0.
 */
namespace DrameNix.Common.Automation
{
    public enum IntercomPopupCallType
    {
        NewCall,

        OngoingCall
    }
}
