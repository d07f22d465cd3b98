/*
 * Two button pad modes; the strategy factory returns one strategy per mode.
 */
namespace DrameNix.Common.CallWell
{
    public enum DialPadButtonPadMode
    {
        NewCall,
        DialTone
    }
}
