/*
 * Three dial pad modes; Closed is zero, so it is the default.
 */
namespace DrameNix.Common.Pbx
{
    public enum DialPadMode
    {
        Closed,
        NewCall,
        DialTone
    }
}
