/*
 * Dial pad item kinds: a dial tone or a dynamic group intercom.
 */
namespace DrameNix.Common.CallWell
{
    public enum DialPadItemType
    {
        DialTone,
        DynamicGroupIntercom
    }
}
