/*
 * Page object for a plain search box and its result list without chips: Search sets the text and
 * waits two seconds, and GetItemList maps each result element to a TItem page through a
 * caller-supplied function.
 */
#nullable disable
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects.Controls
{
    public class SearchControl<TItem> : PageBase
        where TItem : IPageBase
    {
        private const string SearchControlResultListContainerName = "SearchControlResultListContainer";
        private const string ListBoxItemName = "ListBoxItem";
        private const string SearchPreserveBoxName = "SearchTextBox";

        /// <summary>
        /// The base constructor gets only the window, and the control's element is assigned
        /// afterwards.
        /// </summary>
        internal SearchControl(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            Element = element;
        }

        /// <summary>
        /// The result container being present is not enough; at least one list item must also
        /// exist.
        /// </summary>
        internal bool HasSearchResult()
        {
            return TryCreateElement<IElement>(
                       Locate.ByAutomationId(SearchControlResultListContainerName, ReferenceType.Absolute),
                       out _) && GetItemListElement().GetItems().Count > 0;
        }

        internal ITextBoxElement GetSearchTextBox() => WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId(SearchPreserveBoxName, ReferenceType.Relative));

        internal string GetSearchText() => GetSearchTextBox().Value;

        internal IElementList<IElement> GetItemListElement() => WaitCreateElementList<IElement>(
                    Locate.ByAutomationId(SearchControlResultListContainerName, ReferenceType.Absolute),
                    Locate.ByClassName(ListBoxItemName, ReferenceType.Relative));

        internal List<TItem> GetItemList(System.Func<IElement, TItem> elementToPage) => GetItemListElement().GetItems().Select(elementToPage).ToList();

        /// <summary>
        /// The fixed two-second pause is the only wait for results to appear.
        /// </summary>
        internal void Search(string text)
        {
            GetSearchTextBox().SetValue(text);
            Thread.Sleep(2000);
        }
    }
}
