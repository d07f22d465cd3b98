/*
 * Drives a drop-down text box: it opens the drop-down through the caret button when it is closed,
 * finds its item list box, and maps items to pages of type T or picks one by a predicate.
 * IsExpanded is read live from the UI on each use, so every method re-checks the current state.
 * Select waits for the popup to open, waits for the list to stop growing, clicks the first match
 * and then requires the popup to close.
 */
#nullable disable
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace C9UIAutomation.PageObjects.Controls
{
    internal class AutoCompleteTextBox<T> : PageBase where T : PageBase
    {
        private const string AutoCompleteCaretName = "AutoCompleteCaret";
        private const string AutoCompleteTextBoxName = "AutoCompleteTextBox";
        private const string AutoCompleteTextBoxDropDownName = "AutoCompleteTextBoxDropDown";
        private const string TargetContextMenuListBoxName = "TargetContextMenuListBox";

        private const int TIMEOUT_MS = 5000;
        private const int POLLING_EVERY_MS = 100;

        public AutoCompleteTextBox(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        /// <summary>
        /// True only when the drop-down element exists and is displayed; a missing element reads as
        /// collapsed without waiting.
        /// </summary>
        internal bool IsExpanded => TryCreateElement<IElement>(Locate.ByAutomationId(AutoCompleteTextBoxDropDownName, ReferenceType.Absolute), out var ele) && ele.Displayed;

        internal IButtonElement GetDropDownButton() => WaitCreateElement<IButtonElement>(Locate.ByAutomationId(AutoCompleteCaretName, ReferenceType.Relative));

        internal ITextBoxElement GetTextBoxElement() => WaitCreateElement<ITextBoxElement>(Locate.ByElement(Element));

        internal IElementList<IListBoxItemElement> GetElementList()
        {
            // The state before any click is saved; the caret is clicked again only when the
            // drop-down had been open and is now closed.
            var isExpanded = IsExpanded;

            if (!IsExpanded)
            {
                GetDropDownButton().Click();
            }

            var listBoxElement = WaitCreateElement<IListBoxElement>(Locate.ByAutomationId(TargetContextMenuListBoxName, ReferenceType.Absolute));

            if (isExpanded && !IsExpanded)
            {
                GetDropDownButton().Click();
            }

            return listBoxElement;
        }

        internal List<T> GetPageList(Func<IListBoxItemElement, T> elementToPage) => GetElementList().GetItems().Select(elementToPage).ToList();

        internal IListBoxItemElement GetPageElement(Func<IListBoxItemElement, bool> condition)
        {
            var isExpanded = IsExpanded;

            if (!IsExpanded)
            {
                GetDropDownButton().Click();
            }

            // GetElementList does its own open check, so the drop-down is already open here; null
            // is returned when no item matches.
            var listBoxElement = GetElementList().GetItems().FirstOrDefault(condition);

            if (isExpanded && !IsExpanded)
            {
                GetDropDownButton().Click();
            }

            return listBoxElement;
        }

        /// <summary>
        /// Each item is mapped to a page and tested, stopping at the first match.
        /// </summary>
        internal void Select(Func<IListBoxItemElement, T> elementToPage, Func<T, bool> condition) => Select(item => condition(elementToPage(item)));

        internal void Select(Func<IListBoxItemElement, bool> condition)
        {
            if (!IsExpanded)
            {
                GetDropDownButton().Click();
            }

            Utils.IsTrueBeforeTimeOut(() => this.IsExpanded, TIMEOUT_MS, POLLING_EVERY_MS);

            var targetContextMenuListBox = GetElementList();

            // Polls every 100 ms until the item count stops rising, so items still being filled in
            // are present before the search. Each rise pushes the deadline 5000 ms further out.
            // Example: reads of 3, 7, 7 stop on the third poll; a first read of 0 stops at once.
            var previousMenuItemCount = 0;
            var menuItemCount = 0;
            var timeOut = System.DateTime.Now.Add(TimeSpan.FromSeconds(TIMEOUT_MS));

            do
            {
                previousMenuItemCount = menuItemCount;
                Thread.Sleep(POLLING_EVERY_MS);
                menuItemCount = targetContextMenuListBox.GetItems().Count;

                if (previousMenuItemCount < menuItemCount)
                {
                    timeOut = System.DateTime.Now.Add(TimeSpan.FromMilliseconds(TIMEOUT_MS));
                }
            } while (menuItemCount > 0 && previousMenuItemCount < menuItemCount && System.DateTime.Now < timeOut);

            var item = targetContextMenuListBox.GetItems().FirstOrDefault(condition);

            if (item == null)
            {
                throw new Exception($"could not find element in AutoCompleteBox drop down");
            }

            if (!item.IsEnabled)
            {
                throw new Exception("the element is not selectable");
            }

            item.ScrollIntoView();
            item.Click();

            // Clicking an item is expected to close the popup; if it stays open for 5000 ms the
            // selection counts as failed.
            if (!Utils.IsFalseBeforeTimeOut(() => this.IsExpanded, TIMEOUT_MS, POLLING_EVERY_MS))
            {
                throw new Exception("The AutoCompleteTextBox popup would not collapse in time");
            }
        }
    }
}
