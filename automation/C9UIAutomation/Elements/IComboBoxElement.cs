/*
 * Combo box contract that joins a typed item list to the UI Automation patterns a combo box
 * exposes: expand/collapse, item container, selection, synchronized input and value. Item
 * operations come in pairs, a plain method and a Try form that returns a bool and, for lookups,
 * hands its result back through an out parameter.
 */
using System;
using System.Collections.Generic;

using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public interface IComboBoxElement : IElementList<IComboBoxItemElement>, IElement, IAutomationElement, IComboBoxAutomationElement, IElementHasExpandCollapsePattern, IElementHasItemContainerPattern, IElementHasSelectionPattern, IElementHasSynchronizedInputPattern, IElementHasValuePattern
    {
        List<string> GetItemsToString(Func<IListBoxItemElement, string> elementToString);

        void SelectItemByName(string text);
        /// <summary>
        /// Each Try form returns whether it succeeded, so a caller can branch on the result instead
        /// of depending on how the plain form fails.
        /// </summary>
        bool TrySelectItemByName(string text);

        IComboBoxItemElement GetSelectedItem();
        bool TryGetSelectedItem(out IComboBoxItemElement comboBoxItemElement);

        IEnumerable<IComboBoxItemElement> GetSelectedItems();
        bool TryGetSelectedItems(out IEnumerable<IComboBoxItemElement> comboBoxItemElements);

        void SelectItem(Func<IComboBoxItemElement, bool> condition);
        bool TrySelectItem(Func<IComboBoxItemElement, bool> condition);
    }
}
