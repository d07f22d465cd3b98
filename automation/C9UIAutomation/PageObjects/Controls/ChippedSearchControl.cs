/*
 * Page object for a search box that shows selected entries as chips above a result list, with each
 * chip or result turned into a page by a caller-supplied function. Search writes the text and then
 * sleeps two seconds so results can load before GetItemList or HasSearchResult reads them. Result
 * items are found by class name under the result container, and chips by automation id under the
 * selected-chips panel.
 */
#nullable disable
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects.Controls
{
    public class ChippedSearchControl<TChip, TItem> : PageBase
        where TChip : IPageBase
        where TItem : IPageBase
    {
        private const string ChippedSearchControlResultListContainerName = "ChippedSearchControlResultListContainer";
        private const string SelectedChipsName = "SelectedChips";
        private const string ChippedSearchChipName = "ChippedSearchChip";
        private const string ListBoxItemName = "ListBoxItem";
        private const string SearchPreserveBoxName = "SearchTextBox";

        public ChippedSearchControl(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        public bool HasSearchResult()
        {
            // Returns false without waiting when the result container is absent; otherwise it also
            // requires at least one list item.
            return TryCreateElement<IElement>(
                       Locate.ByAutomationId(ChippedSearchControlResultListContainerName, ReferenceType.Absolute),
                       out _) && GetItemListElement().GetItems().Count > 0;
        }

        internal ITextBoxElement GetSearchTextBox() => WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId(SearchPreserveBoxName, ReferenceType.Relative));

        public string GetSearchText() => GetSearchTextBox().Value;

        internal IElementList<IElement> GetSelectedItemListElement() => WaitCreateElementList<IElement>(Locate.ByAutomationId(SelectedChipsName, ReferenceType.Relative),
                                                                                                   Locate.ByAutomationId(ChippedSearchChipName, ReferenceType.Relative));

        internal IElementList<IElement> GetItemListElement() => WaitCreateElementList<IElement>(
                    Locate.ByAutomationId(ChippedSearchControlResultListContainerName, ReferenceType.Absolute),
                    Locate.ByClassName(ListBoxItemName, ReferenceType.Relative));

        /// <summary>
        /// Drops the final entry before returning; with zero entries nothing is removed and an
        /// empty list comes back.
        /// </summary>
        public List<TChip> GetSelectedItemList(System.Func<IElement, TChip> elementToPage)
        {
            var list = GetSelectedItemListElement().GetItems().Select(elementToPage).ToList();

            if (list.Count > 0)
            {
                // remove text-box element
                list.RemoveAt(list.Count - 1);
            }

            return list;
        }

        public List<TItem> GetItemList(System.Func<IElement, TItem> elementToPage) => GetItemListElement().GetItems().Select(elementToPage).ToList();

        /// <summary>
        /// Returns this so calls can be chained, for example Search(text).GetItemList(map).
        /// </summary>
        public ChippedSearchControl<TChip, TItem> Search(string text)
        {
            GetSearchTextBox().SetValue(text);
            Thread.Sleep(2000);
            return this;
        }
    }
}
