/*
 * Presents call-history search results as row page objects. The constructor loads every row of the
 * results grid into a cached list. The label and start-time lookups search that cached list, while
 * SelectRowByIndex reloads it first, so only that lookup sees rows added since the last load.
 */
using System.Collections.Generic;
using System.Linq;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects.HistoryPages
{
    public interface IHistorySearchPage
    {
        List<IHistorySearchRowPage> CallHistoryEntries { get; }
        void ReloadCallHistoryEntries();
        IHistorySearchRowPage SelectSearchResultByButtonLabel(string buttonLabel);
        IHistorySearchRowPage SelectSearchResultByStartTime(string startTime);
        IHistorySearchRowPage SelectRowByIndex(int index);
    }

    public class HistorySearchPage : HistorySearchPageBase, IHistorySearchPage
    {

        private List<IHistorySearchRowPage> _callHistoryEntries;

        public HistorySearchPage(IWindowElement windowElement, IElementList<IElement> element)
            : base(windowElement, element)
        {
            ReloadCallHistoryEntries();
        }

        public List<IHistorySearchRowPage> CallHistoryEntries => _callHistoryEntries;

        public void ReloadCallHistoryEntries()
        {
            // A new list replaces the old one, so a reference taken earlier from
            // CallHistoryEntries still holds the old rows.
            _callHistoryEntries = new List<IHistorySearchRowPage>();
            var allRowElements = GetDataGridListElement().GetItems();
            foreach (var rowElement in allRowElements)
            {
                var callHistoryEntry = GetSearchResultRow(rowElement);
                _callHistoryEntries.Add(callHistoryEntry);
            }
        }

        public IHistorySearchRowPage SelectSearchResultByButtonLabel(string buttonLabel)
        {
            // Exact, case-sensitive string match; the first matching row wins, and null is
            // returned when none matches.
            return CallHistoryEntries.FirstOrDefault(row => row.ButtonLabel == buttonLabel);
        }

        public IHistorySearchRowPage SelectSearchResultByStartTime(string startTime)
        {
            return CallHistoryEntries.FirstOrDefault(row => row.StartTime == startTime);
        }

        public IHistorySearchRowPage SelectRowByIndex(int index)
        {
            ReloadCallHistoryEntries();
            // An index outside 0 to Count - 1 of the reloaded list throws
            // ArgumentOutOfRangeException.
            return CallHistoryEntries[index];
        }
    }
}
