/*
 * One phone row in the contact fly-out, with its number, its PhoneNumberType and whether it is the
 * default.
 */
using DrameNix.Common.Components.Core;

namespace C9UIAutomation.PageObjects
{
    public interface IContactDetailFlyOutPhonePage : IPageBase
    {
        string GetPhoneNumber();
        PhoneNumberType GetPhoneType();
        bool IsDefault();
    }
}
