/*
 * Three dial pad states. Close is 0, so an unset value reads as Close.
 */
namespace DrameNix.Common.CallWell
{
    public enum DynamicGroupIntercomDialPadMode
    {
        Close,
        NewCall,
        OngoingCall
    }
}
