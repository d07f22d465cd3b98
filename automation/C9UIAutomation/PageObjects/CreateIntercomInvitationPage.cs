/*
 * Automates the intercom invitation tab: searching, finding user or group rows in the results
 * tree, inviting, removing all and reading the selected list. Search and both Try lookups wait up
 * to 60 s for BusyStatus to clear. Each lookup scrolls the tree to the top and keeps only rows
 * whose ItemStatus parses to false. It then wraps them as invite pages and matches on type and
 * exact name, scrolling down one large step at a time until a match or the bottom. The Get
 * variants wrap the Try variants and throw on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Automation;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateIntercomInvitationPage : CreateInvitationIntercomPageBase, ICreateIntercomInvitationPage
    {
        public CreateIntercomInvitationPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        /// <summary>
        /// Unlike the community tab, a non-boolean BusyStatus counts as idle here, so
        /// WaitForPageLoad does not block on it.
        /// </summary>
        public bool IsBusy()
        {
            bool isBusy;
            return bool.TryParse(BusyStatus, out isBusy) && isBusy;
        }

        public bool HasResults()
        {
            // bool.Parse throws unless the tree's ItemStatus is a boolean string such as "True" or
            // "False".
            return bool.Parse(GetTreeViewElement().ItemStatus);
        }

        public ICreateIntercomInvitationPage Search(string searchTerm)
        {
            // Waits for any earlier load to finish before touching the search box.
            WaitForPageLoad();

            var searchBox = GetSearchTextBox();
            // The box gets up to 30 s to become enabled before the term is typed.
            if (!Utils.IsTrueBeforeTimeOut(() => searchBox.Enabled, 30000))
                throw new Exception("The search box is disabled");
            searchBox.SetValue(searchTerm);
            // Pauses 500 ms before waiting again, so the second busy check comes after the typed
            // text has had time to start a search.
            Thread.Sleep(500);
            WaitForPageLoad();

            return this;
        }

        public IRemoveAllConfirmationPage RemoveAll()
        {
            GetRemoveAllButton().Click();
            // Returns the confirmation page right after the click, without waiting for it to
            // appear.
            return new RemoveAllConfirmationPage(WindowElement);
        }

        public IIntercomConfirmationPage Invite()
        {
            GetInviteButton().Click();
            return new IntercomConfirmationPage(WindowElement);
        }

        public IIntercomConfirmationPage GetConfirmationPage()
        {
            return new IntercomConfirmationPage(WindowElement);
        }

        public ICreateIntercomInvitePage GetIntercomUserInvitePage(string label)
        {
            // Callers get either a found page or an exception, never null.
            if (TryGetIntercomUserInvitePage(label, out var result) && result != null)
                return result;
            throw new Exception("User " + label + " not found");
        }

        public bool TryGetIntercomUserInvitePage(string label, out ICreateIntercomInvitePage intercomUserInvitePage)
        {
            WaitForPageLoad();

            var treeList = GetTreeViewElement();
            // The tree's ItemStatus must be "True", meaning results exist, or this returns false.
            var isUserInvite = bool.Parse(GetTreeViewElement().ItemStatus);
            if (!isUserInvite)
            {
                intercomUserInvitePage = null;
                return false;
            }
            else
                treeList.ScrollToTop();

            // Rows whose ItemStatus parses to true are dropped; any non-boolean row status makes
            // bool.Parse throw.
            var filteredItems = treeList.GetItems()
                .Where(elt => !bool.Parse(elt.ItemStatus))
                .Select(GetIntercomInvitePage)
                .ToList();

            // The first row that is of type User and has exactly this label wins, so a group with
            // the same name is ignored.
            intercomUserInvitePage = filteredItems.FirstOrDefault(item => item.Type == IntercomInviteType.User && item.Name == label);

            // Each pass re-reads and re-filters the rows; the loop stops on a match, when the tree
            // cannot scroll vertically, or at the bottom.
            while (intercomUserInvitePage == null && treeList != null && treeList.VerticallyScrollable && !treeList.HasScrolledToBottom)
            {
                treeList.ScrollVertical(ScrollAmount.LargeIncrement);
                intercomUserInvitePage = treeList.GetItems().Where(elt => !bool.Parse(elt.ItemStatus))
                    .Select(GetIntercomInvitePage).FirstOrDefault(item => item.Type == IntercomInviteType.User && item.Name == label);
            }

            return intercomUserInvitePage != null;
        }

        public ICreateIntercomInvitePage GetIntercomGroupInvitePage(string label)
        {
            if (TryGetIntercomGroupInvitePage(label, out var result) && result != null)
                return result;
            throw new Exception("Group " + label + " not found");
        }

        public bool TryGetIntercomGroupInvitePage(string label, out ICreateIntercomInvitePage intercomGroupInvitePage)
        {
            WaitForPageLoad();

            var treeList = GetTreeViewElement();
            // Unlike the user lookup, no results check is made first; it scrolls straight to the
            // top.
            treeList.ScrollToTop();

            var filteredItems = treeList.GetItems()
                .Where(elt => !bool.Parse(elt.ItemStatus))
                .Select(GetIntercomInvitePage)
                .ToList();

            // Matches the Group type only, so a user row with the same label is skipped.
            intercomGroupInvitePage = filteredItems.FirstOrDefault(item => item.Type == IntercomInviteType.Group && item.Name == label);

            while (intercomGroupInvitePage == null && treeList != null && treeList.VerticallyScrollable && !treeList.HasScrolledToBottom)
            {
                treeList.ScrollVertical(ScrollAmount.LargeIncrement);
                intercomGroupInvitePage = treeList.GetItems().Where(elt => !bool.Parse(elt.ItemStatus))
                    .Select(GetIntercomInvitePage).FirstOrDefault(item => item.Type == IntercomInviteType.Group && item.Name == label);
            }

            return intercomGroupInvitePage != null;
        }

        public List<ISelectedInvitePage> GetSelectedList()
        {
            // Wraps every row of the selected list with no filtering.
            return GetSelectedInviteList().GetItems().Select(GetSelectedInvitePage).ToList();
        }

        private void WaitForPageLoad()
        {
            // Relies on the lenient IsBusy, so the wait ends at once when BusyStatus is not a
            // boolean string.
            if (!Utils.IsFalseBeforeTimeOut(IsBusy, 60000))
                throw new Exception("Search results page will not display");
        }

        private ICreateIntercomInvitePage GetIntercomInvitePage(IElement element)
        {
            // Each invite page shares this page's window element and wraps the given tree row.
            return new CreateIntercomInvitePage(WindowElement, element);
        }

        private ISelectedInvitePage GetSelectedInvitePage(IElement element)
        {
            return new SelectedInvitePage(WindowElement, element);
        }
    }
}
