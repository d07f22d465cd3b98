/*
 * Contact form page whose setters return the page, so a test can chain them. Each name field has
 * an invalid check, and the form ends with Create, Cancel or ClearAll.
 */
using System.Collections.Generic;

using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public interface IAddOrEditAContactPage: IPageBase
    {
        IAddOrEditAContactPage SetFirstName(string firstName);
        bool IsFirstNameInvalid();
        IAddOrEditAContactPage SetLastName(string lastName);
        bool IsLastNameInvalid();

        List<ICreateContactPhonePanelPage> GetPhoneNumberPageList();
        /// <summary>
        /// Adds a phone row and returns its panel page; GetPhoneNumberPageList lists the rows that
        /// already exist.
        /// </summary>
        ICreateContactPhonePanelPage AddPhoneNumber();

        IAddOrEditAContactPage SetVisibility(ContactVisibility visibility);
        /// <summary>
        /// Takes any number of names through params, including none.
        /// </summary>
        IAddOrEditAContactPage ShareWith(params string[] names);

        List<IShareTargetItemPage> GetShareWithSearchResults(string searchText);

        void Create();
        void Cancel();
        void ClearAll();
        bool IsCreateEnabled();
}
}
