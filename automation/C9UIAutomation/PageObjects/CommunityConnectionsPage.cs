/*
 * Drives the connections dialog, which has group, intercom, hoot and TV audio tabs, each showing
 * its own list of connections. The find methods select a tab, type the search term once the busy
 * flag clears, pause briefly and then wrap that tab's list. The list getters throw unless their
 * tab is the selected one, so a tab must be selected before its list is read. Adding clicks a
 * row's add or approval button and then completes the button position dialog by choosing a page
 * and confirming or closing it. Removing only clicks the row's remove button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using C9UIAutomation.Elements;
using DrameNix.Common.Automation;


namespace C9UIAutomation.PageObjects
{
    public class CommunityConnectionsPage : CommunityConnectionsPageBase, ICommunityConnectionsPage
    {
        private ICommunityPage CommunityPage { get; }

        public CommunityConnectionsPage(IWindowElement windowElement, IElement element, ICommunityPage communityPage) :
            base(
                windowElement, element)
        {
            CommunityPage = communityPage;
        }

        /// <summary>
        /// BusyStatus is text. Any value that does not parse as a boolean, including null, counts
        /// as not busy; for example, "True" means busy and "" means not busy.
        /// </summary>
        public bool IsBusy()
        {
            return bool.TryParse(BusyStatus, out bool busyStatus) && busyStatus;
        }

        public void Close()
        {
            GetCloseButton().Click();
        }

        public ICommunityConnectionsPage SelectConnectionsTab(CommunityConnectionsPageTabs tab)
        {

            // Matches the tab's radio button by comparing automation ids with
            // tab.ToAutomationId(); if none matches, the method throws below.
            var tabRadioButton =
                GetConnectionTabRadioButtonGroup().GetItems().FirstOrDefault(button => button.AutomationId.Equals(tab.ToAutomationId()));

            if (tabRadioButton == null)
            {
                throw new Exception(string.Format("radio button for {0} not found", tab));
            }

            // Waits with a timeout of 10000 for the button to become enabled, then selects it
            // whether or not that wait succeeded, since the result is not checked.
            Utils.IsTrueBeforeTimeOut(() => tabRadioButton.Enabled, 10000);
            tabRadioButton.Select();
            return this;
        }

        /// <summary>
        /// Maps the checked radio button's automation id back to a tab value. The list getters use
        /// this to confirm which list is currently shown.
        /// </summary>
        public CommunityConnectionsPageTabs GetSelectedConnectionTab()
        {
            var checkedRadioButton = GetConnectionTabRadioButtonGroup().GetSelectedButton();

            if (checkedRadioButton == null)
            {
                throw new Exception("checked radio button not found");
            }

            Utils.IsTrueBeforeTimeOut(() => checkedRadioButton.Enabled, 10000);

            return CommunityConnectionsPageTabsExtensions.GetTab(checkedRadioButton.AutomationId);
        }

        /// <summary>
        /// Throws from WaitForPageToLoad if the page stays busy past its timeout, before any text
        /// is entered.
        /// </summary>
        public ICommunityConnectionsPage SearchConnections(string searchTerm)
        {
            WaitForPageToLoad();
            GetSearchTextBox().SetValue(searchTerm);
            return this;
        }

        public ICommunityConnectionsPage ClearSearch()
        {
            WaitForPageToLoad();
            GetSearchTextBox().Clear();
            return this;
        }

        /// <summary>
        /// This variant also waits for the page to be idle before switching tabs. The 250 ms sleep
        /// after searching gives the filtered rows a moment to appear before they are read.
        /// </summary>
        public IList<CommunityGroupConnectionsListItemPage> FindGroupConnections(string searchTerm)
        {
            WaitForPageToLoad();
            SelectConnectionsTab(CommunityConnectionsPageTabs.GroupConnections);
            SearchConnections(searchTerm);
            Thread.Sleep(250);
            return GetCommunityGroupConnectionsListPage().GetItemList();
        }

        /// <summary>
        /// ElementAt takes the index-th match, counting from 0; with fewer than index + 1 matches,
        /// including none, it throws ArgumentOutOfRangeException.
        /// </summary>
        public CommunityGroupConnectionsListItemPage FindGroupConnection(string searchTerm, int index = 0)
        {
            return FindGroupConnections(searchTerm).ElementAt(index);
        }

        /// <summary>
        /// Clicking the row opens its details. The same list page object is returned, typed as the
        /// details interface, for reading them.
        /// </summary>
        public ICommunityConnectionsListPageWithDetails FindGroupConnectionDetails(string searchTerm, int index = 0)
        {
            FindGroupConnection(searchTerm, index).Click();
            return GetCommunityGroupConnectionsListPage();
        }

        /// <summary>
        /// Any tab without its own case falls back to the group tab. After the row's add or
        /// approval button is clicked, HandleButtonPositionView works with the button position
        /// dialog right away, so that dialog must appear.
        /// </summary>
        public void AddConnection(CommunityConnectionsPageTabs tab, string searchTerm, string page, int index = 0, bool cancel = false)
        {
            switch (tab)
            {
                case CommunityConnectionsPageTabs.GroupConnections:
                    FindGroupConnection(searchTerm, index).ClickAddOrApprovalButton();
                    break;
                case CommunityConnectionsPageTabs.IntercomConnections:
                    FindIntercomConnection(searchTerm, index).ClickAddOrApprovalButton();
                    break;
                case CommunityConnectionsPageTabs.HootConnections:
                    FindHootConnection(searchTerm, index).ClickAddOrApprovalButton();
                    break;
                case CommunityConnectionsPageTabs.TVAudioConnections:
                    FindTvAudioConnection(searchTerm, index).ClickAddOrApprovalButton();
                    break;
                default:
                    FindGroupConnection(searchTerm, index).ClickAddOrApprovalButton();
                    break;
            }

            HandleButtonPositionView(page, cancel);
        }

        /// <summary>
        /// Throws if Done is not enabled once the page is chosen. With cancel set to true the
        /// dialog is closed without adding; otherwise Add runs and waits for its notification to
        /// appear and clear, but its success flag is not used here.
        /// </summary>
        private void HandleButtonPositionView(string page, bool cancel = false)
        {
            var buttonPositionView = GetConnectionsButtonPositionView();
            buttonPositionView.SelectPage(page);
            if (!buttonPositionView.DoneButtonEnabled)
            {
                throw new Exception("Done button is not enabled on ButtonPositionView");
            }

            if (cancel)
            {
                buttonPositionView.Close();
            }
            else
            {
                buttonPositionView.Add();
            }
        }

        /// <summary>
        /// Uses the same tab dispatch as AddConnection, including the group fallback, but handles
        /// no follow-up dialog.
        /// </summary>
        public void RemoveConnection(CommunityConnectionsPageTabs tab, string searchTerm, int index = 0)
        {
            switch (tab)
            {
                case CommunityConnectionsPageTabs.GroupConnections:
                    FindGroupConnection(searchTerm, index).ClickRemoveButton();
                    break;
                case CommunityConnectionsPageTabs.IntercomConnections:
                    FindIntercomConnection(searchTerm, index).ClickRemoveButton();
                    break;
                case CommunityConnectionsPageTabs.HootConnections:
                    FindHootConnection(searchTerm, index).ClickRemoveButton();
                    break;
                case CommunityConnectionsPageTabs.TVAudioConnections:
                    FindTvAudioConnection(searchTerm, index).ClickRemoveButton();
                    break;
                default:
                    FindGroupConnection(searchTerm, index).ClickRemoveButton();
                    break;
            }
        }

        /// <summary>
        /// Unlike FindGroupConnections, this does not wait for the page before switching tabs;
        /// SearchConnections still waits before typing.
        /// </summary>
        public IList<CommunityIntercomConnectionsListItemPage> FindIntercomConnections(string searchTerm)
        {
            SelectConnectionsTab(CommunityConnectionsPageTabs.IntercomConnections);
            SearchConnections(searchTerm);
            Thread.Sleep(250);
            return GetCommunityIntercomConnectionsListPage().GetItemList();
        }

        public CommunityIntercomConnectionsListItemPage FindIntercomConnection(string searchTerm, int index = 0)
        {
            return FindIntercomConnections(searchTerm).ElementAt(index);
        }

        public ICommunityConnectionsListPageWithDetails FindIntercomConnectionDetails(string searchTerm, int index = 0)
        {
            FindIntercomConnection(searchTerm, index).Click();
            return GetCommunityIntercomConnectionsListPage();
        }

        public void AddIntercomConnection(string searchTerm, string page, int index = 0, bool cancel = false)
        {
            FindIntercomConnection(searchTerm, index).ClickAddOrApprovalButton();
            HandleButtonPositionView(page, cancel);
        }

        public IList<CommunityHootConnectionsListItemPage> FindHootConnections(string searchTerm)
        {
            SelectConnectionsTab(CommunityConnectionsPageTabs.HootConnections);
            SearchConnections(searchTerm);
            Thread.Sleep(250);
            return GetCommunityHootConnectionsListPage().GetItemList();
        }

        public CommunityHootConnectionsListItemPage FindHootConnection(string searchTerm, int index = 0)
        {
            return FindHootConnections(searchTerm).ElementAt(index);
        }

        public ICommunityConnectionsListPageWithDetails FindHootConnectionDetails(string searchTerm, int index = 0)
        {
            FindHootConnection(searchTerm, index).Click();
            return GetCommunityHootConnectionsListPage();
        }

        public void AddHootConnection(string searchTerm, string page, int index = 0, bool cancel = false)
        {
            FindHootConnection(searchTerm, index).ClickAddOrApprovalButton();
            HandleButtonPositionView(page, cancel);
        }

        public List<CommunityTVAudioConnectionsListItemPage> FindTvAudioConnections(string searchTerm)
        {
            SelectConnectionsTab(CommunityConnectionsPageTabs.TVAudioConnections);
            SearchConnections(searchTerm);
            Thread.Sleep(250);
            return GetCommunityTvAudioConnectionsListPage().GetItemList();
        }

        public CommunityTVAudioConnectionsListItemPage FindTvAudioConnection(string searchTerm, int index = 0)
        {
            return FindTvAudioConnections(searchTerm).ElementAt(index);
        }

        public ICommunityConnectionsListPageWithDetails FindTvAudioConnectionDetails(string searchTerm, int index = 0)
        {
            FindTvAudioConnection(searchTerm, index).Click();
            return GetCommunityTvAudioConnectionsListPage();
        }

        public void AddTVAudioConnection(string searchTerm, string page, int index = 0, bool cancel = false)
        {
            FindTvAudioConnection(searchTerm, index).ClickAddOrApprovalButton();
            HandleButtonPositionView(page, cancel);
        }

        /// <summary>
        /// Builds a new list wrapper over the shared list element for whichever tab is checked. All
        /// four wrappers share that element, so the tab decides which column layout is used to read
        /// rows.
        /// </summary>
        public ICommunityConnectionsListPage GetCurrentCommunityConnectionsListPage()
        {
            var selectedTab = GetSelectedConnectionTab();

            switch (selectedTab)
            {
                case CommunityConnectionsPageTabs.GroupConnections:
                    return new CommunityGroupConnectionsListPage(WindowElement, GetCommunityConnectionsListPageElement(),
                        Element);
                case CommunityConnectionsPageTabs.IntercomConnections:
                    return new CommunityIntercomConnectionsListPage(WindowElement,
                        GetCommunityConnectionsListPageElement(), Element);
                case CommunityConnectionsPageTabs.HootConnections:
                    return new CommunityHootConnectionsListPage(WindowElement,
                        GetCommunityConnectionsListPageElement(), Element);
                case CommunityConnectionsPageTabs.TVAudioConnections:
                    return new CommunityTVAudioConnectionsListPage(WindowElement,
                        GetCommunityConnectionsListPageElement(), Element);
                default:
                    // A tab that matches none of the four cases throws instead of guessing a list
                    // type.
                    throw new Exception(String.Format("Cannot get Community Page list type for tab: {0}", selectedTab));
            }
            
        }

        /// <summary>
        /// Refuses to wrap the shared list as group rows while another tab is shown, because the
        /// column positions differ between tabs.
        /// </summary>
        public CommunityGroupConnectionsListPage GetCommunityGroupConnectionsListPage()
        {
            if (GetSelectedConnectionTab() != CommunityConnectionsPageTabs.GroupConnections)
            {
                throw new Exception("Cannot get Group Page list. Selected tab is not Group Connections");
            }

            return new CommunityGroupConnectionsListPage(WindowElement, GetCommunityConnectionsListPageElement(),
                Element);
        }

        public CommunityIntercomConnectionsListPage GetCommunityIntercomConnectionsListPage()
        {
            if (GetSelectedConnectionTab() != CommunityConnectionsPageTabs.IntercomConnections)
            {
                throw new Exception("Cannot get Intercom Page list. Selected tab is not Intercom Connections");
            }

            return new CommunityIntercomConnectionsListPage(WindowElement, GetCommunityConnectionsListPageElement(),
                Element);
        }

        public CommunityHootConnectionsListPage GetCommunityHootConnectionsListPage()
        {
            if (GetSelectedConnectionTab() != CommunityConnectionsPageTabs.HootConnections)
            {
                throw new Exception("Cannot get Hoot Page list. Selected tab is not Hoot Connections");
            }

            return new CommunityHootConnectionsListPage(WindowElement, GetCommunityConnectionsListPageElement(),
                Element);
        }

        public CommunityTVAudioConnectionsListPage GetCommunityTvAudioConnectionsListPage()
        {
            if (GetSelectedConnectionTab() != CommunityConnectionsPageTabs.TVAudioConnections)
            {
                throw new Exception("Cannot get TV Audio Page list. Selected tab is not TV Audio Connections");
            }

            return new CommunityTVAudioConnectionsListPage(WindowElement, GetCommunityConnectionsListPageElement(),
                Element);
        }

        /// <summary>
        /// Reports whether the tab's radio button can be found, using the base class TryGet
        /// methods; a tab outside the four cases gives false.
        /// </summary>
        public bool IsTabAvailable(CommunityConnectionsPageTabs tab)
        {
            switch (tab)
            {
                case CommunityConnectionsPageTabs.GroupConnections:
                    return TryGetGroupConnectionTabRadioButton();
                case CommunityConnectionsPageTabs.IntercomConnections:
                    return TryGetIntercomConnectionsTabRadioButton();
                case CommunityConnectionsPageTabs.HootConnections:
                    return TryGetHootConnectionsTabRadioButton();
                case CommunityConnectionsPageTabs.TVAudioConnections:
                    return TryGetTVAudioConnectionsTabRadioButton();
                default:
                    return false;
            }
        }

        /// <summary>
        /// Polls IsBusy until it becomes false, with a timeout of 60000, and throws if the page is
        /// still busy after that.
        /// </summary>
        private void WaitForPageToLoad()
        {
            if (!Utils.IsFalseBeforeTimeOut(IsBusy, 60000))
            {
                throw new Exception("The page is busy...");
            }
        }
    }
}
