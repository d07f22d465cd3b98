/*
 * Drives the side panel's toggle buttons to open, close and query the pagination, global search,
 * history, community, settings, do-not-disturb and master volume pages, plus a global call
 * release. Each Open method first checks whether its page is already showing, so a second call
 * does not toggle it shut; each Close method clicks only when the page is showing. Some operations
 * then poll with Utils.IsTrueBeforeTimeOut or IsFalseBeforeTimeOut and throw on timeout, while
 * others return right after the click. The Get methods build a new page object over the current UI
 * on each call.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.HistoryPages;

namespace C9UIAutomation.PageObjects
{
    public class SidePanelPage : SidePanelPageBase, ISidePanelPage
    {
        public SidePanelPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        #region Pagination

        public IPaginationPage GetPaginationPage()
        {
            return new PaginationPage(WindowElement);
        }

        public IPaginationPage OpenPagination()
        {
            var paginationToggleButton = GetPaginationToggleButton();
            // The decision uses the toggle's Checked state; after clicking, it polls up to 10
            // seconds for the pagination elements and throws if they do not appear.
            if (!paginationToggleButton.Checked)
            {
                paginationToggleButton.Click();
                if (!Utils.IsTrueBeforeTimeOut(IsPaginationPageOpened, 10000))
                {
                    throw new Exception("The pagination page would not open");
                }
            }

            return GetPaginationPage();
        }

        public void ClosePagination()
        {
            var paginationToggleButton = GetPaginationToggleButton();
            // Mirrors OpenPagination: it clicks only when checked, then waits up to 10 seconds for
            // the elements to disappear.
            if (paginationToggleButton.Checked)
            {
                paginationToggleButton.Click();
                if (!Utils.IsFalseBeforeTimeOut(IsPaginationPageOpened, 10000))
                {
                    throw new Exception("The pagination page would not close");
                }
            }
        }

        public bool IsPaginationPageOpened()
        {
            // Openness here means the page elements are present, while open and close decide by
            // the toggle's Checked state.
            return TryLocatePaginationPageElements();
        }

        #endregion

        #region Global Search

        public IGlobalSearchPage GetGlobalSearchPage()
        {
            return new GlobalSearchPage(WindowElement);
        }

        public IGlobalSearchPage OpenGlobalSearch()
        {
            // No wait follows the click; the page object is returned straight away.
            if (!TryLocateGlobalSearchPageElement())
            {
                GetSearchToggleButton().Click();
            }

            return GetGlobalSearchPage();
        }

        public void CloseGlobalSearch()
        {
            if (!TryLocateGlobalSearchPageElement()) return;
            // Closes through the search page itself rather than the toggle, then waits up to 10
            // seconds for the toggle to become unchecked.
            GetGlobalSearchPage().Close();
            if (!Utils.IsFalseBeforeTimeOut(IsGlobalSearchOpen, 10000))
            {
                throw new Exception("The global search page would not close");
            }
        }

        public bool IsGlobalSearchOpen()
        {
            // Reports the toggle's Checked state, whereas Open and Close test whether the page
            // element exists.
            return GetSearchToggleButton().Checked;
        }

        #endregion

        #region History

        public IHistoryPage GetHistoryPage()
        {
            // Unlike the pagination and search pages, this page object is also given the located
            // history page element.
            return new HistoryPage(WindowElement, GetHistoryPageElement());
        }

        public IHistoryPage OpenHistory()
        {
            if (!TryLocateHistoryPageElement())
            {
                GetHistoryToggleButton().Click();
            }

            return GetHistoryPage();
        }

        public void CloseHistory()
        {
            if (TryLocateHistoryPageElement())
            {
                GetHistoryToggleButton().Click();
            }
        }

        public bool IsHistoryPageOpened()
        {
            return TryLocateHistoryPageElement();
        }

        #endregion

        #region Community

        public ICommunityPage GetCommunityPage()
        {
            return new CommunityPage(WindowElement, GetCommunityPageElement());
        }

        public ICommunityPage OpenCommunity()
        {
            // Waits up to 60 seconds, polling every 200 ms, until the Community toggle can be
            // found and is enabled, and throws otherwise.
            if (!Utils.IsTrueBeforeTimeOut(
                () => TryGetCommunityToggleButton(out var communityButton) && communityButton.Enabled,
                timeOutMilliseconds: 60000, intervalMilliseconds: 200))
                throw new Exception("Could not find the side panel's Community button");

            // If the page is already open it is returned at once, because a click would toggle it
            // closed.
            if (TryLocateCommunityPageElement()) return GetCommunityPage();

            var communityToggle = GetCommunityToggleButton();
            // Polls every 900 ms for up to 5 seconds and clicks only while the toggle is
            // unchecked. A click that did not register is retried, and a successful one is not
            // undone.
            if (!Utils.IsTrueBeforeTimeOut(() =>
            {
                if (!communityToggle.Checked) communityToggle.Click();
                return communityToggle.Checked;
            }, timeOutMilliseconds: 5000, intervalMilliseconds: 900))
                throw new Exception("Could not click the side panel's community button");

            // Waits with the helper's default timeout for the page element to exist.
            if (!Utils.IsTrueBeforeTimeOut(() => TryGetCommunityPageElement(out _)))
                throw new Exception("Could not find community page");

            // The page counts as ready once its left edge equals its container's left edge,
            // meaning the slide has finished. For example, a page at Left 400 inside a container
            // at Left 0 keeps the wait going.
            if (!Utils.IsTrueBeforeTimeOut(() => GetCommunityPageContainer().BoundingRect.Left == GetCommunityPageElement().BoundingRect.Left,
                timeOutMilliseconds: 10000, intervalMilliseconds: 50))
                throw new Exception("Community page is taking too long to slide...");

            return GetCommunityPage();
        }

        public void CloseCommunity()
        {
            if (TryLocateCommunityPageElement())
            {
                var communityToggle = GetCommunityToggleButton();
                communityToggle.Click();
                // After a single click, waits with the default timeout until the toggle is found
                // and unchecked; a failed lookup keeps the wait going.
                if (!Utils.IsTrueBeforeTimeOut(() => TryGetCommunityToggleButton(out var btn) && btn != null && !btn.Checked))
                    throw new Exception("Could not close community page");
            }
        }

        public bool IsCommunityPageOpened()
        {
            return TryLocateCommunityPageElement();
        }

        public string GetCommunityButtonToolTip()
        {
            // The tooltip comes from the toggle's HelpText.
            return GetCommunityToggleButton().HelpText;
        }

        #endregion

        #region Settings

        public ISettingsPage GetSettingsPage()
        {
            return new SettingsPage(WindowElement, GetSettingsPageElement());
        }

        public ISettingsPage OpenSettings()
        {
            if (!IsSettingsPageOpened())
            {
                GetSettingsToggleButton().Click();
                var settingsPageContainer = GetSettingsPageContainer();
                var settingsPage = GetSettingsPageElement();
                // This is the same slide check as in Community, but it lasts at most 1 second and
                // its result is ignored, so OpenSettings returns whether or not the slide has
                // finished.
                Utils.IsTrueBeforeTimeOut(() => settingsPageContainer.BoundingRect.Left == settingsPage.BoundingRect.Left,
                    timeOutMilliseconds: 1000, intervalMilliseconds: 50);
            }

            return GetSettingsPage();
        }

        public void CloseSettings()
        {
            if (IsSettingsPageOpened())
            {
                GetSettingsToggleButton().Click();
            }
        }

        public bool IsSettingsPageOpened()
        {
            return TryLocateSettingsPageElement();
        }

        #endregion

        #region Do not disturb

        public IDoNotDisturbPage GetDoNotDisturbPage()
        {
            return new DoNotDisturbPage(WindowElement);
        }

        public IDoNotDisturbPage OpenDoNotDisturb()
        {
            if (!TryLocateDndPageElement())
            {
                // No wait follows the click here either.
                GetDnDToggleButton().Click();
            }

            return GetDoNotDisturbPage();
        }

        public void CloseDoNotDisturb()
        {
            if (TryLocateDndPageElement())
            {
                GetDnDToggleButton().Click();
            }
        }

        public bool IsDoNotDisturbOpened()
        {
            return TryLocateDndPageElement();
        }

        public string GetDoNotDisturbButtonToolTip()
        {
            return GetDnDToggleButton().HelpText;
        }

        #endregion

        #region Master volume

        public IMasterVolumePage GetMasterVolumePage()
        {
            return new MasterVolumePage(WindowElement);
        }

        public IMasterVolumePage OpenMasterVolume()
        {
            if (!TryLocateMasterVolumePageElement())
            {
                GetMasterVolumeToggleButton().Click();
            }

            // Waits up to 5 seconds for the page whether or not a click was made, and throws if it
            // is not found.
            if (!Utils.IsTrueBeforeTimeOut(TryLocateMasterVolumePageElement, timeOutMilliseconds: 5000))
            {
                throw new Exception("Could not find master volume page");
            }

            return GetMasterVolumePage();
        }

        public void CloseMasterVolume()
        {
            if (TryLocateMasterVolumePageElement())
            {
                GetMasterVolumeToggleButton().Click();
            }
        }

        public bool IsMasterVolumeOpened()
        {
            return TryLocateMasterVolumePageElement();
        }

        public bool IsMasterVolumeMuteOn()
        {
            // The mute state is held as a string in the toggle text element's ItemStatus; only
            // exactly "True" counts as on.
            return GetMasterVolumeToggleButtonTextElement().ItemStatus == "True";
        }

        #endregion
        #region General

        public bool IsButtonAvailable(SidePanelButtons button)
        {
            // Each case tries to locate that one button; an enum value with no case falls through
            // to false.
            switch (button)
            {
                case SidePanelButtons.Page:
                    return TryLocatePaginationButton();
                case SidePanelButtons.GlobalSearch:
                    return TryLocateGlobalSearchButton();
                case SidePanelButtons.History:
                    return TryLocateHistoryButton();
                case SidePanelButtons.Community:
                    return TryLocateCommunityButton();
                case SidePanelButtons.Settings:
                    return TryLocateSettingsButton();
                case SidePanelButtons.DoNotDisturb:
                    return TryLocateDoNotDisturbButton();
                case SidePanelButtons.MasterVolume:
                    return TryLocateMasterVolumeButton();
                case SidePanelButtons.GlobalRelease:
                    return TryLocateGlobalReleaseButton();
            }

            return false;
        }

        public void HangUp()
        {
            // Does the same thing as ReleaseAllCalls.
            ReleaseAllCalls();
        }

        public void ReleaseAllCalls()
        {
            // Does nothing when the global release button cannot be located.
            if (IsButtonAvailable(SidePanelButtons.GlobalRelease))
            {
                GetGlobalReleaseButton().Click();
            }
        }

        public void CloseAll()
        {
            // Each Close does nothing when its page is not showing, so this can run from any
            // state. ClosePagination, CloseGlobalSearch and CloseCommunity throw if their page
            // will not close, and that skips the closes after them.
            ClosePagination();
            CloseGlobalSearch();
            CloseHistory();
            CloseCommunity();
            CloseSettings();
            CloseDoNotDisturb();
            CloseMasterVolume();
        }
        #endregion
    }
}
