/*
 * Automates the community invitation tab: choosing a community, searching for a firm and picking
 * it, then opening a group's invitee panel. The selection, search and group lookup methods first
 * call WaitWhileBusy, which blocks until the page is neither busy nor loading groups. The firm and
 * group lookups scan the current items, scroll one large step at a time until a match shows or the
 * bottom is reached, and throw if nothing matches. Short fixed sleeps after some clicks and typing
 * give the UI time to react before the next call.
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
    public class CreateCommunityInvitationPage : CreateInvitationCommunityPageBase, ICreateCommunityInvitationPage
    {
        public CreateCommunityInvitationPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        /// <summary>
        /// A non-boolean BusyStatus counts as busy: TryParse fails and the negation yields true, so
        /// WaitWhileBusy keeps waiting until a real "False" is read.
        /// </summary>
        public bool IsBusy()
        {
            bool isBusy;

            return !bool.TryParse(BusyStatus, out isBusy) || isBusy;
        }

        /// <summary>
        /// Unlike IsBusy, an unparseable ItemStatus on the result list counts as not loading.
        /// </summary>
        public bool IsLoadingGroups()
        {
            bool isLoading;

            return bool.TryParse(GetSearchResultList().ItemStatus, out isLoading) && isLoading;
        }

        public ICreateCommunityInvitationPage SelectCommunityByName(string communityName)
        {
            WaitWhileBusy();
            GetCommunityByName(communityName).Click();
            Thread.Sleep(250);
            return this;
        }

        public ICreateCommunityInvitationPage SearchFirm(string firmName)
        {
            WaitWhileBusy();
            var searchTextBox = GetSearchTextBox();
            // The search box can still be disabled after the busy wait, so it gets up to 5 s to
            // become enabled before typing.
            if (!Utils.IsTrueBeforeTimeOut(() => searchTextBox.Enabled, 5000))
                throw new Exception("Search box timed out");
            searchTextBox.SetValue(firmName);
            Thread.Sleep(250);
            return this;
        }

        /// <summary>
        /// Delegates straight to SearchFirm.
        /// </summary>
        public ICreateCommunityInvitationPage Search(string firmName)
        {
            return SearchFirm(firmName);
        }

        public ICreateCommunityInvitationPage SelectFirstFirm()
        {
            WaitWhileBusy();
            // Polls up to 5 s for at least one firm item, because results may arrive after the
            // search text is set.
            if (!Utils.IsTrueBeforeTimeOut(() => GetFirmList().GetItems().Any(), 5000))
                throw new Exception("Firm list is empty");
            GetFirmList().GetItems().First().Click();
            Thread.Sleep(250);
            return this;
        }

        public ICreateCommunityInvitationPage SelectFirm(string firmName)
        {
            WaitWhileBusy();
            var firmsList = GetFirmList();
            // An item qualifies only if its ItemStatus is the exact text "False" and its firm name
            // equals firmName exactly.
            var firm = firmsList.GetItems().Where(item => item.ItemStatus == "False" && GetFirmNameText(item).Text == firmName).ToList();
            // Scrolls one large increment at a time and re-reads the items after each step,
            // stopping at the first match or when the list reports it is at the bottom.
            while (!firm.Any() && !firmsList.HasScrolledToBottom)
            {
                firmsList.ScrollVertical(ScrollAmount.LargeIncrement);
                firm = firmsList.GetItems().Where(item => item.ItemStatus == "False" && GetFirmNameText(item).Text == firmName).ToList();
            }

            if (!firm.Any())
                throw new Exception("Could not find firm " + firmName + " within the results");

            var firmElement = firm.First();
            firmElement.ScrollIntoView();
            // Selects and then clicks the first match, so duplicate names resolve to the first one
            // found.
            firmElement.Select();
            firmElement.Click();

            return this;
        }

        public List<string> GetGroupNameList()
        {
            // Each entry is built from the item's automation runtime id, not from any visible
            // text.
            return GetSearchResultList().GetItems().Select(item => item.GetRuntimeId().IntArrayToString()).ToList();
        }

        public IC9CommunityInviteePanel GetGroupPage(string groupName)
        {
            WaitWhileBusy();
            var groupList = GetSearchResultList();
            // Waits up to 5 s for any group result before scanning.
            if (!Utils.IsTrueBeforeTimeOut(() => groupList.GetItems().Any(), 5000))
                throw new Exception("Group list is empty");
            // Scrolling goes through the separate groups scroll viewer, while the items themselves
            // are re-read from the result list.
            var verticalScrollViewer = GetGroupsScrollViewer();
            // A group must be displayed, have ItemStatus "False" and have a panel whose GroupName
            // equals groupName exactly.
            var group = groupList.GetItems().Where(item => item.Displayed && item.ItemStatus == "False" && GetGroupDetailPanel(item).GroupName == groupName).ToList();
            while (!group.Any() && !verticalScrollViewer.HasScrolledToBottom)
            {
                verticalScrollViewer.ScrollVertical(ScrollAmount.LargeIncrement);
                group = groupList.GetItems().Where(item => item.Displayed && item.ItemStatus == "False" && GetGroupDetailPanel(item).GroupName == groupName).ToList();
            }

            if (!group.Any())
                throw new Exception("Could not find group " + groupName + " within the results");

            var groupElement = group.First();
            groupElement.ScrollIntoView();
            return GetGroupDetailPanel(groupElement);
        }

        public IC9CommunityInviteePanel GetInviteDetails(string invitee)
        {
            // Treats the invitee as a group name and returns that group's panel.
            return GetGroupPage(invitee);
        }

        public ICreateButtonCallTypePage GetCreateAnInvitationPage()
        {
            // Builds the call-type page from a new wrapper around the whole window rather than
            // from this tab's element.
            return new TraderWindowPage(WindowElement).GetChainablePage<CreateButtonCallTypePage>();
        }

        private C9CommunityInviteePanel GetGroupDetailPanel(IElement panelElement)
        {
            return new C9CommunityInviteePanel(WindowElement, panelElement);
        }

        private void WaitWhileBusy()
        {
            // Waits up to 60 s, and the wait ends once both busy and loading are false.
            if (!Utils.IsFalseBeforeTimeOut(() => IsBusy() || IsLoadingGroups(), 60000))
                throw new Exception("The page has not loaded...");
        }
    }
}
