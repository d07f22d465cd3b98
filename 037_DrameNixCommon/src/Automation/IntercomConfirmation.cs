/*
 * Two confirmation kinds; Intercom is 0 by implicit numbering and so is the default.
 */
namespace DrameNix.Common.Automation
{
    public enum IntercomConfirmation
    {
        Intercom,

        SipDynamicIntercom
    }
}
