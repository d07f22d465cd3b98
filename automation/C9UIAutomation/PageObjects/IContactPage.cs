/*
 * One contact in a list. It offers its name, its preferred phone, its phones as Phone objects,
 * number strings and types, its owner, its visibility and its page. Add and Remove return the
 * contact, so calls chain, and Edit opens the detail fly-out.
 */
using DrameNix.Common.Automation;
using DrameNix.Common.Components.Core;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface IContactPage
    {
        string GetName();

        Phone GetPreferredPhone();
        string GetPreferredPhoneNumber();
        PhoneNumberType GetPreferredPhoneType();

        List<Phone> GetPhoneList();
        List<string> GetPhoneNumbers();
        List<PhoneNumberType> GetPhoneTypes();

        bool IsVisibleTo(VisibilityFilter filter);
        string GetOwner();

        /// <summary>
        /// HasPage lets callers check that a page is set before reading GetPage.
        /// </summary>
        bool HasPage();
        string GetPage();

        IContactPage Add();
        IContactPage Remove();

        IContactDetailFlyOutPage Edit();
    }
}
