/*
 * List box contract with typed items, item search, scrolling and selection patterns. Items are
 * selected by name or by a predicate, each in a plain form and a Try form that reports success as
 * a bool. GetSelectedItem and GetSelectedItems read the selection back.
 */
using System;
using System.Collections.Generic;

using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public interface ISelectionListBoxElement : IElementList<ISelectionListBoxItemElement>, IElement, IAutomationElement, ISelectionListBoxAutomationElement, IListBoxAutomationElement, IElementHasItemContainerPattern, IElementHasScrollPattern, IElementHasSelectionPattern, IElementHasSynchronizedInputPattern
    {
        /// <summary>
        /// Declared with new, so it hides the identical GetItems from
        /// IElementList&lt;ISelectionListBoxItemElement&gt;, and one public method in an
        /// implementing class satisfies both.
        /// </summary>
        new List<ISelectionListBoxItemElement> GetItems();

        List<string> GetItemsToString(Func<ISelectionListBoxItemElement, string> elementToString);

        void SelectItemByName(string text);
        bool TrySelectItemByName(string text);

        ISelectionListBoxItemElement GetSelectedItem();

        IEnumerable<ISelectionListBoxItemElement> GetSelectedItems();

        void SelectItem(Func<ISelectionListBoxItemElement, bool> condition);
        bool TrySelectItem(Func<ISelectionListBoxItemElement, bool> condition);
    }
}
