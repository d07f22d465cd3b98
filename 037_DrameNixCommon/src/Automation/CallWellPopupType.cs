/*
 * Two call well popup kinds; DialTone is 0, so it is the default value.
 */
namespace DrameNix.Common.Automation
{
    public enum CallWellPopupType
    {
        DialTone = 0,

        Intercom = 1
    }
}
