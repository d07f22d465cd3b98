/*
 * Wraps a list box whose items, matched by the ListBoxItem class name, are gathered with
 * FindChildElements. Selecting clicks the first item that meets a condition, using the list's own
 * InputMode. Reading the selection wraps the control's current selection in item objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation;
using C9UIAutomation.Constants;

namespace C9UIAutomation.Elements
{
    public class SelectionListBoxElement : ElementList<ISelectionListBoxItemElement>, ISelectionListBoxElement
    {
        /// <summary>
        /// Defaults to the 10000 ms page timeout instead of Element.DEFAULT_TIMEOUT_MILLISECONDS.
        /// </summary>
        public SelectionListBoxElement(Locator locator, int timeOutMilliSeconds = TimeOuts.PageTimeOutMilliseconds)
          : base(locator, Locate.ByClassName("ListBoxItem"), timeOutMilliSeconds)
        {
        }

        protected override IEnumerable<AutomationElement> FindListElements()
        {
            return this.FindChildElements(ItemLocator);
        }

        public void SelectItemByName(string text)
        {
            // The == comparison on Name is ordinal and case-sensitive.
            this.SelectItem(item => item.Name == text);
        }

        public bool TrySelectItemByName(string text)
        {
            // Any exception becomes false, including the one First throws when no item matches.
            try
            {
                this.SelectItemByName(text);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Only the first selected element is wrapped, and an empty selection makes the index
        /// throw.
        /// </summary>
        public ISelectionListBoxItemElement GetSelectedItem()
        {
            return new SelectionListBoxItemElement(this.GetSelection()[0], this.InputMode);
        }

        public IEnumerable<ISelectionListBoxItemElement> GetSelectedItems()
        {
            return this.GetSelection().Select(element => new SelectionListBoxItemElement(element, this.InputMode)).ToList();
        }

        public List<string> GetItemsToString(System.Func<ISelectionListBoxItemElement, string> elementToString)
        {
            return this.GetItems().Select(elementToString).ToList();
        }

        public void SelectItem(System.Func<ISelectionListBoxItemElement, bool> condition)
        {
            // First throws InvalidOperationException when no item meets the condition; when
            // several match, only the earliest in GetItems order is clicked.
            new Actions(this.GetItems().First(condition), this.InputMode).Click().Perform();
        }

        public bool TrySelectItem(System.Func<ISelectionListBoxItemElement, bool> condition)
        {
            try
            {
                this.SelectItem(condition);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
