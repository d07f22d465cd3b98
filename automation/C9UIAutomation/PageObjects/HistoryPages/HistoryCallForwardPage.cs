/*
 * Wraps the call forwarding view of the history screen. When the object is built, it turns each
 * item of the forwarding item control into a row page, and it hands those rows out by line text or
 * by position. The row list is taken once, so rows that appear later are only seen through a newly
 * built page object.
 */
using C9UIAutomation.Elements;
using System.Collections.Generic;
using System.Linq;

namespace C9UIAutomation.PageObjects.HistoryPages
{
    public class HistoryCallForwardPage : HistoryCallForwardPageBase, IHistoryCallForwardPage
    {
        private readonly List<IHistoryCallForwardRowPage> _callHistoryDivertEntries;

        public HistoryCallForwardPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
            _callHistoryDivertEntries = new List<IHistoryCallForwardRowPage>();
            CreateCallHistoryEntries();
        }

        public void ToggleDivertAllExtensions(bool isEnabled=true)
        {        
            var element = GetDivertAllExtensionsToggle();
            // One click at offset (8, 4) inside the toggle, with no state read first, so the
            // result depends on the toggle's state before the click.
            element.ClickByOffset(8, 4);
        }

        public List<IHistoryCallForwardRowPage> CallHistoryDivertEntries => _callHistoryDivertEntries;

        private void CreateCallHistoryEntries()
        {
            var elements = GetHistoryCallForwardItemControl()
                .GetItems();

            if (elements.Count == 0)
            {
                return;
            }

            foreach (var element in elements)
            {
                var row = new HistoryCallForwardRowPage(this.WindowElement, element);
                _callHistoryDivertEntries.Add(row);
            }
        }

        public IHistoryCallForwardRowPage SelectRowByLineNumber(string lineNumber)
        {
            // First throws InvalidOperationException when no row's Line text equals lineNumber
            // exactly.
            return CallHistoryDivertEntries.First(entry => entry.Line == lineNumber);
        }

        public IHistoryCallForwardRowPage SelectRowByIndex(int index)
        {
            return CallHistoryDivertEntries[index];
        }
    }
}
