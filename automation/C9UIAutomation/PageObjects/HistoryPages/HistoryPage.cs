/*
 * Drives the call history screen: it opens and closes the page, sets the call type, extension and
 * status filters, searches, opens the results panel and the call forwarding view, controls
 * two-minute playback and scrolls the list. Each filter method notes whether its combo box was
 * collapsed, expands it, works on the popup's items, then collapses it again only if it started
 * collapsed and is still open. Search, clear and the results panel first check
 * IsCallHistoryPageOpen. The results page scrolls the list through this page's scroll methods.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.SettingsPages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation;

namespace C9UIAutomation.PageObjects.HistoryPages
{
    public class HistoryPage : HistoryPageBase, IHistoryPage
    {
        public bool IsScrolledToTop => GetScrollViewer().HasScrolledToTop;
        public bool IsScrolledToBottom => GetScrollViewer().HasScrolledToBottom;
        public bool CanScroll => GetScrollViewer().VerticallyScrollable;

        public HistoryPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        /// <summary>
        /// A null close button counts as the page not being open; search, clear and GetResultsPanel
        /// throw in that state.
        /// </summary>
        public bool IsCallHistoryPageOpen => GetCloseButtonElement() != null;

        public void Close()
        {
            GetCloseButtonElement()?.Click();
        }

        public void ClickClearHistoryButton()
        {
            GetClearHistoryButtonElement()?.Click();
        }

        public bool IsClearHistoryButtonVisible()
        {
            // Reports presence only; the found element is discarded.
            return TryGetClearHistoryButtonElement(out _);
        }

        public void DeselectCallTypeFromFilter(string selection)
        {
            var callTypeComboBox = GetCallTypeFilterComboBox();

            // The starting state is remembered so the combo box is left as the caller had it.
            var isCollapsed = callTypeComboBox.IsCollapsed;
            if (isCollapsed)
            {
                callTypeComboBox.Expand();
            }

            // Items come from the popup opened above and are matched on their TextBlock text;
            // First throws InvalidOperationException when no item text equals selection exactly.
            var item = GetMultiComboBoxPopUp().GetItems().First(el => GetComboBoxItemPage(el).GetText().Text == selection);

            item?.Check(false);

            // Collapses only when the box started collapsed and is still expanded, so a box the
            // caller had open stays open.
            if (isCollapsed && callTypeComboBox.IsExpanded)
            {
                callTypeComboBox.Collapse();
            }
        }

        public void SelectCallTypeFromFilter(string selection)
        {
            var callTypeComboBox = GetCallTypeFilterComboBox();

            var isCollapsed = callTypeComboBox.IsCollapsed;
            if (isCollapsed)
            {
                callTypeComboBox.Expand();
            }

            var item = GetMultiComboBoxPopUp().GetItems().First(el => GetComboBoxItemPage(el).GetText().Text == selection);

            item?.Check(true);

            if (isCollapsed && callTypeComboBox.IsExpanded)
            {
                callTypeComboBox.Collapse();
            }
        }

        public List<string> SelectedCallTypesFromFilter()
        {
            var callTypeComboBox = GetCallTypeFilterComboBox();

            var isCollapsed = callTypeComboBox.IsCollapsed;
            if (isCollapsed)
            {
                callTypeComboBox.Expand();
            }

            // Returns the TextBlock text of every ticked item in popup order; with nothing ticked
            // the list is empty.
            var items = GetMultiComboBoxPopUp()
                .GetItems()
                .Where(item => item.Checked)
                .Select(item => GetComboBoxItemPage(item).GetText().Text)
                .ToList();

            if (isCollapsed && callTypeComboBox.IsExpanded)
            {
                callTypeComboBox.Collapse();
            }

            return items;
        }

        public void DeselectExtensionFromFilter(string selection)
        {
            var extensionComboBox = GetExtensionFilterComboBox();

            var isCollapsed = extensionComboBox.IsCollapsed;
            if (isCollapsed)
            {
                extensionComboBox.Expand();
            }

            var item = GetMultiComboBoxPopUp().GetItems().First(el => GetComboBoxItemPage(el).GetText().Text == selection);

            item?.Check(false);

            if (isCollapsed && extensionComboBox.IsExpanded)
            {
                extensionComboBox.Collapse();
            }
        }

        public void SelectExtensionFromFilter(string selection)
        {
            var extensionComboBox = GetExtensionFilterComboBox();

            var isCollapsed = extensionComboBox.IsCollapsed;
            if (isCollapsed)
            {
                extensionComboBox.Expand();
            }

            GetExtensionFilterComboBox().Expand();

            var item = GetMultiComboBoxPopUp().GetItems().First(el => GetComboBoxItemPage(el).GetText().Text == selection);

            item?.Check(true);

            if (isCollapsed && extensionComboBox.IsExpanded)
            {
                extensionComboBox.Collapse();
            }
        }

        public List<string> SelectedExtensionsFromFilter()
        {
            var extensionComboBox = GetExtensionFilterComboBox();

            var isCollapsed = extensionComboBox.IsCollapsed;
            if (isCollapsed)
            {
                extensionComboBox.Expand();
            }

            var items = GetMultiComboBoxPopUp()
                .GetItems()
                .Where(item => item.Checked)
                .Select(item => GetComboBoxItemPage(item).GetText().Text)
                .ToList();

            if (isCollapsed && extensionComboBox.IsExpanded)
            {
                extensionComboBox.Collapse();
            }

            return items;
        }

        public void SelectStatusFromFilter(string selection)
        {
            var statusComboBox = GetStatusComboBox();

            //Ensures ComboBox is Expanded
            var isCollapsed = statusComboBox.IsCollapsed;
            if (isCollapsed)
            {
                statusComboBox.Expand();
            }

            try
            {
                // Any failure to select is rethrown as a new exception that names the requested
                // status.
                statusComboBox.SelectItemByName(selection);
            }
            catch (Exception)
            {
                throw new Exception($"Could not identify the Status \"{selection}\" in the combobox list.");
            }

            finally
            {
                //Collapses popup to revert to its previous state.
                if (isCollapsed && statusComboBox.IsExpanded)
                {
                    statusComboBox.Collapse();
                }
            }
        }

        public string GetSelectedStatus()
        {
            var statusComboBox = GetStatusComboBox();

            var isCollapsed = statusComboBox.IsCollapsed;
            if (isCollapsed)
            {
                statusComboBox.Expand();
            }

            try
            {
                // A null selected item fails on .Name and is reported through the catch below.
                return statusComboBox.GetSelectedItem().Name;
            }
            catch (Exception)
            {
                throw new Exception("Could not find the selected status in the combobox list.");
            }

            finally
            {
                if (isCollapsed && statusComboBox.IsExpanded)
                {
                    statusComboBox.Collapse();
                }
            }
        }

        public List<string> GetStatusFilterList()
        {
            var statusComboBox = GetStatusComboBox();

            var isCollapsed = statusComboBox.IsCollapsed;
            if (isCollapsed)
            {
                statusComboBox.Expand();
            }

            try
            {
                // Projects every status item to its Name, giving the full option list rather than
                // the current selection.
                return statusComboBox.GetItemsToString(s => s.Name);
            }
            catch (Exception)
            {
                throw new Exception("Status combobox not found.");
            }

            finally
            {
                if (isCollapsed && statusComboBox.IsExpanded)
                {
                    statusComboBox.Collapse();
                }
            }
        }

        public IHistorySearchPage GetResultsPanel()
        {
            if (!IsCallHistoryPageOpen)
            {
                throw new Exception("Call history page is not opened");
            }
            // The search area is clicked before the results page is built; that page loads its
            // rows in its constructor and receives this page so it can scroll the list.
            GetCallHistorySearchPage().Click();
            return new HistoryResultsPage(this.WindowElement, GetResultPanelElement(), this);
        }

        public void SearchCallHistoryEntries(string searchTerm)
        {
            if (!IsCallHistoryPageOpen)
            {
                throw new Exception("Call history page is not opened");
            }

            var textBox = GetSearchTextBox();

            if (textBox == null)
            {
                throw new Exception("Search box was not found");
            }

            textBox.SetValue(searchTerm);
        }

        public void ClearSearchField()
        {
            if (!IsCallHistoryPageOpen)
            {
                throw new Exception("Call history page is not opened");
            }

            var textBox = GetSearchTextBox();

            if (textBox == null)
            {
                throw new Exception("Search box was not found");
            }

            textBox.Clear();
        }

        public IHistoryCallForwardPage OpenHistoryCallForwardPage()
        {
            try
            {
                // Tries the click-to-call radio button first; if selecting it or building the page
                // throws anything, control falls through to the cloud dial tone radio button.
                GetClickToCallCallForwardingRadioButton().Select();
                // The forwarding page wraps this page's own element, so its rows are looked up
                // inside the history screen.
                return new HistoryCallForwardPage(this.WindowElement, this.Element);
            }
            catch (Exception)
            {
            }

            try
            {
                GetCloudDialToneCallForwardingRadioButton().Select();
                return new HistoryCallForwardPage(this.WindowElement, this.Element);
            }
            catch (Exception)
            {
            }

            // Reached only when both attempts threw, so callers must handle null.
            return null;
        }
        
        public void ClickTwoMinutePlayButton()
        {
            GetTwoMinutePlayButton().Click();
        }
        public void ClickTwoMinuteStopButton()
        {
            GetTwoMinuteStopButton().Click();

        }

        public void ClickTwoMinuteRewindPlayButton()
        {
            GetTwoMinuteRewindPlayButton().Click();
        }

        public bool IsTwoMinutePlaybackVisible()
        {
            return TryGetTwoMinutePlaybackControlElement(out _);
        }

        public int GetTwoMinutePlayTimeElapsedInSeconds()
        {
            // The seconds come from the element's ItemStatus; "45" yields 45, while text that is
            // not a plain integer, such as "1:05", makes TryParse leave 0.
            _ = int.TryParse(GetTwoMinuteTimeElapsedText().ItemStatus, out int timeInSeconds);

            return timeInSeconds;
        }

        public int GetTwoMinutePlayTimeLeftInSeconds()
        {
            // Parses the same way as the elapsed time: "75" gives 75 and non-numeric status gives
            // 0, so a return of 0 does not tell a finished clip from an unparsed one.
            _ = int.TryParse(GetTwoMinuteTimeLeftText().ItemStatus, out int timeInSeconds);

            return timeInSeconds;
        }

        public void ScrollPageUp()
        {
            // LargeDecrement moves up one page; ScrollUp below uses SmallDecrement for a smaller
            // step.
            GetScrollViewer().ScrollVertical(ScrollAmount.LargeDecrement);
        }

        public void ScrollPageDown()
        {
            GetScrollViewer().ScrollVertical(ScrollAmount.LargeIncrement);
        }

        public void ScrollUp()
        {
            GetScrollViewer().ScrollVertical(ScrollAmount.SmallDecrement);
        }

        public void ScrollDown()
        {
            GetScrollViewer().ScrollVertical(ScrollAmount.SmallIncrement);
        }

        public void ScrollToTop()
        {
            var historyElement = GetScrollViewer();
            // Pages up until the viewer reports the top, re-reading the flag on each pass.
            while (!historyElement.HasScrolledToTop)
            {
                historyElement.ScrollVertical(ScrollAmount.LargeDecrement);
            }
        }

        public void ScrollToBottom()
        {
            var historyElement = GetScrollViewer();
            // Pages down until HasScrolledToBottom reports true.
            while (!historyElement.HasScrolledToBottom)
            {
                historyElement.ScrollVertical(ScrollAmount.LargeIncrement);
            }
        }

        /// <summary>
        /// Wraps a popup item so its TextBlock can be found; a new wrapper is made for each lookup.
        /// </summary>
        private ComboBoxItemPage GetComboBoxItemPage(IElement element) => new ComboBoxItemPage(WindowElement, element);
    }

    /// <summary>
    /// Small page object around one combo box popup item, used here to read the item's label text.
    /// </summary>
    internal class ComboBoxItemPage : PageBase
    {
        internal ComboBoxItemPage(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            // The base constructor takes only the window, so the item element is assigned
            // afterwards.
            Element = element;
        }

        /// <summary>
        /// Locates the item's label by the TextBlock class name.
        /// </summary>
        internal ITextElement GetText() => WaitCreateElement<ITextElement>(Locate.ByClassName("TextBlock"));
    }
}
