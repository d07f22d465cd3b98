using DrameNix.Common.Components.Core;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// One phone entry on a contact.
    /// </summary>
    public interface IAddOrEditAContactPhonePage : IPageBase
    {
        string GetPhoneNumber();
        PhoneNumberType GetPhoneType();
        bool IsDefault();
        void Delete();
    }
}
