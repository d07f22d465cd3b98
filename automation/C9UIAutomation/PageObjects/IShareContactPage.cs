/*
 * Drives the share-contact page: pick a visibility filter, search, read results and selected
 * shares, add a share, then Cancel or Save. The filter, search and add methods return the page, so
 * these steps chain.
 */
using DrameNix.Common.Automation;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface IShareContactPage
    {
        void Close();

        IShareContactPage SelectVisibility(VisibilityFilter visibility);
        VisibilityFilter GetSelectedVisibility();

        IShareContactPage Search(string text);

        List<ContactShareSearchResult> GetSearchResults();
        List<SelectedContactShare> GetSelectedContactShares();

        IShareContactPage AddContactShare(string text);

        void Cancel();
        void Save();
    }
}
