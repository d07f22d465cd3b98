/*
 * Reads the call history results grid and rebuilds its row list from the grid's current items
 * before each lookup, so each lookup sees only the rows the grid exposes at that moment. To reach
 * rows further down, it scrolls through the owning history page, either to find one row by
 * automation id or to collect cached snapshots of all rows. Both scrolling routines start from the
 * top.
 */
using C9UIAutomation.Elements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace C9UIAutomation.PageObjects.HistoryPages
{
    public class HistoryResultsPage : HistorySearchPageBase, IHistorySearchPage
    {
        private List<IHistorySearchRowPage> _callHistoryEntries;
        private readonly IHistoryPage _historyPage;

        public HistoryResultsPage(IWindowElement windowElement, IElement element, IHistoryPage historyPage) : base(windowElement, element)
        {
            // Rows are loaded before the history page reference is stored; reloading does not use
            // that reference.
            ReloadCallHistoryEntries();
            _historyPage = historyPage;
        }

        public List<IHistorySearchRowPage> CallHistoryEntries => _callHistoryEntries;

        public void ReloadCallHistoryEntries()
        {
            // Each reload assigns a fresh list, so a list obtained earlier from CallHistoryEntries
            // keeps the old rows.
            _callHistoryEntries = new List<IHistorySearchRowPage>();

            var elements = GetDataGridListElement()
                .GetItems();

            foreach (var element in elements)
            {
                var row = GetSearchResultRow(element);
                _callHistoryEntries.Add(row);
            }
        }

        public IHistorySearchRowPage SelectSearchResultByButtonLabel(string buttonLabel)
        {
            ReloadCallHistoryEntries();
            // Returns null when no current row has that label.
            return CallHistoryEntries.FirstOrDefault(row => row.ButtonLabel == buttonLabel);
        }

        public IHistorySearchRowPage SelectSearchResultByStartTime(string startTime)
        {
            ReloadCallHistoryEntries();
            return CallHistoryEntries.FirstOrDefault(row => row.StartTime == startTime);
        }

        public IHistorySearchRowPage SelectRowByIndex(int index)
        {
            ReloadCallHistoryEntries();
            return CallHistoryEntries[index];
        }

        public IHistorySearchRowPage ScrollAndSelectRowByAutomationId(Guid automationId)
        {
            IHistorySearchRowPage row = null;

            ScrollToTop();
            var isScrolledToBottom = false;

            do
            {
                // The bottom flag is read before searching, so the last page is still searched
                // once after the final scroll; if the row is absent there too, the loop ends and
                // null is returned.
                isScrolledToBottom = _historyPage.IsScrolledToBottom;
                ReloadCallHistoryEntries();
                row = CallHistoryEntries.FirstOrDefault(s => s.AutomationId == automationId);
                if (row == null)
                {
                    _historyPage.ScrollPageDown();
                }
            } while (row == null && !isScrolledToBottom);

            return row;
        }

        public List<IHistorySearchRowPage> GetRowsInView()
        {
            ReloadCallHistoryEntries();
            return CallHistoryEntries;
        }

        public List<IHistorySearchRowPageCache> GetScrolledRowsCachedItems()
        {
            var historyRows = new List<IHistorySearchRowPageCache>();
            var itemCount = 0;

            ScrollToTop();
            var isScrolledToBottom = false;

            do
            {
                isScrolledToBottom = _historyPage.IsScrolledToBottom;
                itemCount = historyRows.Count;
                var rows = GetDataGridListElement()
                    .GetItems()
                    .Select(i => GetSearchResultRow(i).Cache());
                // Adds only rows whose AutomationId is not already collected, so a row seen on
                // more than one pass is kept once.
                historyRows.AddRange(rows.Where(i => !historyRows.Any(c => c.AutomationId.Equals(i.AutomationId))));
                _historyPage.ScrollPageDown();
            } while (itemCount != historyRows.Count && !isScrolledToBottom);
            // Leaves the list scrolled back to the top.
            ScrollToTop();

            return historyRows;
        }

        private void ScrollToTop()
        {
            while (!_historyPage.IsScrolledToTop)
            {
                _historyPage.ScrollPageUp();
            }
        }
    }
}
