/*
 * Drives the share-contact dialog: choosing a visibility filter from a combo box, searching
 * through a chipped search control, selecting results, and saving or cancelling. Search results
 * and selected chips become page objects by passing ContactSearchResult and ContactSearchChip to
 * the chipped search. AddContactShare searches and selects the first result, and throws when there
 * is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ShareContactPage : ShareContactPageBase, IShareContactPage
    {
        public ShareContactPage(IWindowElement windowElement) : base(windowElement) { }

        public void Close()
        {
            GetCloseButton().Invoke();
        }

        /// <summary>
        /// Expands the combo box only if it is closed, then selects the item whose name is the
        /// filter's enum name. If the box was already open before and selecting collapsed it, it is
        /// reopened. A box that was closed is left as the selection leaves it.
        /// </summary>
        public IShareContactPage SelectVisibility(VisibilityFilter filter)
        {
            var comboBox = GetVisibilityComboBox();
            var expand = !comboBox.IsExpanded;
            if (expand)
            {
                comboBox.Expand();
            }
            comboBox.SelectItemByName(filter.ToString());
            if (!expand && comboBox.IsCollapsed)
            {
                comboBox.Expand();
            }
            return this;
        }

        public VisibilityFilter GetSelectedVisibility()
        {
            return GetVisibilityComboBox().GetSelectedItem().Name.ToVisibilityFilter();
        }

        public IShareContactPage Search(string text)
        {
            GetChippedSearch().Search(text);
            return this;
        }

        public List<ContactShareSearchResult> GetSearchResults()
        {
            return GetChippedSearch().GetItemList(ContactSearchResult);
        }

        public List<SelectedContactShare> GetSelectedContactShares()
        {
            return GetChippedSearch().GetSelectedItemList(ContactSearchChip);
        }

        public IShareContactPage AddContactShare(string text)
        {
            var searchResult = Search(text)
                .GetSearchResults()
                .FirstOrDefault();
            if (searchResult == null)
            {
                throw new Exception("The search result is null");
            }
            searchResult.Select();
            return this;
        }

        public void Cancel()
        {
            GetCancelButton().Invoke();
        }

        public void Save()
        {
            GetSaveButton().Invoke();
        }
    }
}
