/*
 * One phone entry in the contact editor. The setters for number, type and default chain, and
 * IsDeleteEnabled lets callers check before calling Delete.
 */
using DrameNix.Common.Components.Core;

namespace C9UIAutomation.PageObjects
{
    public interface ICreateContactPhonePanelPage : IPageBase
    {
        ICreateContactPhonePanelPage SetPhoneNumber(string phoneNumber);
        ICreateContactPhonePanelPage SetPhoneType(PhoneNumberType type);
        ICreateContactPhonePanelPage SetDefault();

        bool IsDeleteEnabled();
        void Delete();
    }
}
