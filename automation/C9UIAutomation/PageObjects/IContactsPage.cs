/*
 * The contacts list. It has a search term and a visibility filter, each with a reset, and all four
 * return the page so calls chain. Contacts are read as IContactPage values, tested with a
 * predicate, or fetched with the Try pattern. CreateContact opens the add-or-edit page.
 */
using DrameNix.Common.Automation;
using System;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface IContactsPage : IPageBase
    {
        IContactsPage SearchContacts(string searchTerm);
        IContactsPage ResetSearchTerm();

        IContactsPage FilterByVisibility(VisibilityFilter filter);
        IContactsPage ResetVisibleToFilter();

        List<IContactPage> GetContactPages();
        bool HasNoContacts();
        bool HasAnyContact(Func<IContactPage, bool> predicate);
        /// <summary>
        /// Follows the Try pattern: check the returned bool before using contactPage.
        /// </summary>
        bool TryGetContactPage(Func<IContactPage, bool> predicate, out IContactPage contactPage);

        IAddOrEditAContactPage CreateContact();
        void Close();
    }
}
