/*
 * Drives a combo box whose entries are ListBoxItem-class elements wrapped as IComboBoxItemElement.
 * SelectItem does nothing if the current selection already matches. Otherwise it takes the first
 * match from a fresh GetItems call, selects it, then polls ExpandCollapseState. Expand and
 * Collapse hide the base versions: they return early when already in the target state and wait for
 * the change, throwing on timeout. The Try variants turn any exception into false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation;
using DrameNix.Common.Automation;
using ExpandCollapseState = System.Windows.Automation.ExpandCollapseState;

namespace C9UIAutomation.Elements
{
    public class ComboBoxElement : ChildElementList<IComboBoxItemElement>, IComboBoxElement
    {
        public ComboBoxElement(Locator locator, int timeOutMilliSeconds = Element.DEFAULT_TIMEOUT_MILLISECONDS) : base(
            locator, Locate.ByClassName("ListBoxItem"), timeOutMilliSeconds) { }

        /// <summary>
        /// Exact, case-sensitive comparison of each item's Name with text; duplicate names resolve
        /// to the first in list order.
        /// </summary>
        public void SelectItemByName(string text)
        {
            SelectItem(item => item.Name == text);
        }
        
        /// <summary>
        /// Catches every exception, so a missing name and a state timeout both come back as false.
        /// </summary>
        public bool TrySelectItemByName(string text)
        {
            try
            {
                SelectItemByName(text);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Null when the lookup fails or yields null; an empty selection also gives null through
        /// FirstOrDefault.
        /// </summary>
        public IComboBoxItemElement GetSelectedItem()
        {
            if (!TryGetSelectedElements<IComboBoxItemElement>(out var selected) || selected == null)
            {
                return null;
            }
            return selected.FirstOrDefault();
        }
        
        public bool TryGetSelectedItem(out IComboBoxItemElement comboBoxItemElement)
        {
            return TryGetSelectedElement(out comboBoxItemElement);
        }

        public IEnumerable<IComboBoxItemElement> GetSelectedItems()
        {
            return GetSelectedElements<IComboBoxItemElement>();
        }
        
        public bool TryGetSelectedItems(out IEnumerable<IComboBoxItemElement> comboBoxItemElements)
        {
            return TryGetSelectedElements(out comboBoxItemElements);
        }
        
        /// <summary>
        /// The delegate takes IListBoxItemElement, and delegate contravariance lets it run over the
        /// combo items.
        /// </summary>
        public List<string> GetItemsToString(Func<IListBoxItemElement, string> elementToString)
        {
            return GetItems().Select(elementToString).ToList();
        }

        public void SelectItem(Func<IComboBoxItemElement, bool> condition)
        {
            // Returns before any item search, so a selection that already satisfies condition is
            // never clicked again.
            if (TryGetSelectedItem(out var selectedElement) && selectedElement != null && condition(selectedElement))
            {
                // already selected
                return;
            }
            
            var items = GetItems();
            var elementNames = items.Select(elt => elt.Name).ToList();
            // Condition runs over the items twice, here and again in First below.
            if (!items.Any(condition))
            {
                throw new Exception($"No match found in ComboBox");
            }
            items.First(condition).Select();
            // Accepts either Collapsed or Expanded, so it does not check whether the drop-down
            // closed after the selection.
            var selected = Utils.IsTrueBeforeTimeOut(() => ExpandCollapseState == ExpandCollapseState.Collapsed 
                                                              || ExpandCollapseState == ExpandCollapseState.Expanded, 2000, 100);
            
            if(!selected) 
                throw new Exception("Could get the state of the ComboBox within 2000 milliseconds");
        }

        public bool TrySelectItem(Func<IComboBoxItemElement, bool> condition)
        {
            try
            {
                SelectItem(condition);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// new hides Element.Expand, so a call through an Element-typed reference skips this early
        /// return and the wait.
        /// </summary>
        public new void Expand()
        {
            if(ExpandCollapseState == ExpandCollapseState.Expanded)
                return;
            
            base.Expand();
			
            var expanded = Utils.IsTrueBeforeTimeOut(() => ExpandCollapseState == ExpandCollapseState.Expanded, 2000, 100);
			
            if(!expanded) 
                throw new Exception("Could not expand the ComboBox within 2000 milliseconds");
        }

        /// <summary>
        /// Mirrors Expand: no-op when already Collapsed, otherwise the base call followed by a wait
        /// that throws on timeout.
        /// </summary>
        public new void Collapse()
        {
            if(ExpandCollapseState == ExpandCollapseState.Collapsed)
                return;

            base.Collapse();
			
            var collapsed = Utils.IsTrueBeforeTimeOut(() => ExpandCollapseState == ExpandCollapseState.Collapsed, 2000, 100);
			
            if(!collapsed) 
                throw new Exception("Could not collapse the ComboBox within 2000 milliseconds");
        }
    }
}
