/*
 * The call history page. It has filters for call type, extension and status, a text search, a
 * results panel and a call-forward sub-page. It also has two-minute playback controls and
 * scrolling. Call types and extensions each have select and deselect methods and return their
 * selected entries as lists. Status has only a select method and one selected value.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IHistoryPage : IPageBase
    {
        void Close();
        void ClickClearHistoryButton();
        void DeselectCallTypeFromFilter(string selection);
        void SelectCallTypeFromFilter(string selection);
        void DeselectExtensionFromFilter(string selection);
        void SelectExtensionFromFilter(string selection);
        void SelectStatusFromFilter(string selection);
        System.Collections.Generic.List<string> GetStatusFilterList();
        System.Collections.Generic.List<string> SelectedCallTypesFromFilter();
        System.Collections.Generic.List<string> SelectedExtensionsFromFilter();
        HistoryPages.IHistorySearchPage GetResultsPanel();
        HistoryPages.IHistoryCallForwardPage OpenHistoryCallForwardPage();
        void SearchCallHistoryEntries(string searchTerm);
        bool IsCallHistoryPageOpen { get; }
        /// <summary>
        /// These flags let callers see when paging has reached the top or bottom, or whether the
        /// list can scroll at all.
        /// </summary>
        bool IsScrolledToTop { get; }
        bool IsScrolledToBottom { get; }
        bool CanScroll { get; }
        void ClearSearchField();
        void ClickTwoMinutePlayButton();
        void ClickTwoMinuteStopButton();
        void ClickTwoMinuteRewindPlayButton();
        /// <summary>
        /// Elapsed and remaining playback times are whole seconds.
        /// </summary>
        int GetTwoMinutePlayTimeElapsedInSeconds();
        int GetTwoMinutePlayTimeLeftInSeconds();
        bool IsTwoMinutePlaybackVisible();
        bool IsClearHistoryButtonVisible();
        void ScrollPageUp();
        void ScrollPageDown();
        void ScrollUp();
        void ScrollDown();
        void ScrollToTop();
        void ScrollToBottom();
        string GetSelectedStatus();
    }
}
