/*
 * Holds a window and a root element for page objects and turns locators into typed element lookups
 * rooted at that element. Each lookup first passes through ParseLocator, which makes the locator
 * relative to a concrete element, then asks the element factories to build the element, either at
 * once or waiting up to TimeOutMilliseconds. The Try variants turn any exception into a false
 * result, and the combo-box helpers open a collapsed box for their work and close it again
 * afterwards.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace C9UIAutomation.PageObjects
{
    public class PageBase : IPageBase
    {

        internal IWindowElement WindowElement { get; }

        /// <summary>
        /// Wait limit for WaitCreateElement, 10000 ms unless changed after construction.
        /// </summary>
        internal int TimeOutMilliseconds { get; set; }

        /// <summary>
        /// Root for relative lookups; the window-only constructor sets it to the window itself.
        /// </summary>
        internal IElement Element { get; set; }

        public bool IsDisplayed => Element.Displayed;

        public PageBase(IWindowElement windowElement, IElement element)
        {
            WindowElement = windowElement;
            TimeOutMilliseconds = 10000;
            Element = element;
        }

        internal PageBase(IWindowElement windowElement) : this(windowElement, windowElement) { }

        public int GetProcessId()
        {
            Window.GetWindowThreadProcessId((IntPtr)WindowElement.NativeWindowHandle, out int processId);
            return processId;
        }

        public bool HasFocus()
        {
            return Window.HasFocus((IntPtr)WindowElement.NativeWindowHandle);
        }

        public void SetFocus()
        {
            // One attempt asks for focus and then checks whether the window really has it.
            Func<bool> attempt = () =>
            {
                Window.SetFocus((IntPtr)WindowElement.NativeWindowHandle);
                return HasFocus();
            };

            // An already focused window returns at once; otherwise the attempt is retried through
            // Utils.IsTrueBeforeTimeOut, and the method throws if focus is still not gained.
            if (!HasFocus() && !Utils.IsTrueBeforeTimeOut(attempt, 5000, 250))
                throw new Exception("Could not focus");
        }

        internal T CreateElement<T>(Locator locator) where T : IElement
        {
            // A wait of 0 is passed, so the element gets no time to appear.
            return ElementFactory<T>.CreateElement(ParseLocator(locator), 0);
        }

        internal bool TryCreateElement<T>(Locator locator, out T element) where T : IElement
        {
            try
            {
                element = CreateElement<T>(locator);
                return true;
            }
            catch (Exception)
            {
                // Any exception from the lookup gives false and a default element.
                element = default;
                return false;
            }
        }

        internal T WaitCreateElement<T>(Locator locator) where T : IElement
        {
            return ElementFactory<T>.CreateElement(ParseLocator(locator), TimeOutMilliseconds);
        }

        internal bool TryWaitCreateElement<T>(Locator locator, out T element) where T : IElement
        {
            try
            {
                element = WaitCreateElement<T>(locator);
                return true;
            }
            catch
            {
                element = default;
                return false;
            }
        }

        internal IElementList<T> WaitCreateElementList<T>(Locator listLocator) where T : IElement
        {
            // Rooted at the window with the parsed locator; no explicit wait is passed here.
            return ElementListFactory<IElementList<T>, T>.CreateElementList(WindowElement, ParseLocator(listLocator));
        }

        internal IElementList<T> WaitCreateElementList<T>(Locator listLocator, Locator itemLocator) where T : IElement
        {
            // A relative list locator without its own element is pinned to this page's element
            // before parsing.
            if (listLocator.ReferenceType == ReferenceType.Relative && listLocator.Element == null)
            {
                listLocator.Element = Element;
            }
            // Waits up to a fixed 10000 ms, independent of TimeOutMilliseconds.
            return ElementListFactory<IElementList<T>, T>.CreateElementList(ParseLocator(listLocator), itemLocator, 10000);
        }

        /// <summary>
        /// Each locator leaves here marked relative, rooted at the element chosen by the fallback
        /// chain below.
        /// </summary>
        private Locator ParseLocator(Locator locator)
        {
            var parsedLocator = locator;
            parsedLocator.ReferenceType = ReferenceType.Relative;
            parsedLocator.Element = locator.ReferenceType != ReferenceType.Absolute ? locator.Element ?? Element ?? WindowElement : WindowElement;
            return parsedLocator;
        }

        protected string GetSelectedComboBoxItemName(IComboBoxElement comBoxElement)
        {
            var selectedItem = comBoxElement.GetSelectedItem();
            return selectedItem.Name;
        }

        protected void SelectComboBoxItemByName(IComboBoxElement comBoxElement, string value)
        {
            var isCollapsedAtStart = comBoxElement.IsCollapsed;
            try
            {
                if (isCollapsedAtStart)
                    comBoxElement.Expand();
                comBoxElement.SelectItemByName(value);
            }
            catch (Exception ex)
            {
                // Rethrows with the item name and the inner message; the finally block still
                // closes the box.
                throw new Exception($"Could not identify the item {value} in the combobox list: {ex.Message}");
            }
            finally
            {
                // Only a box this method expanded is collapsed, so a box the caller had open stays
                // open.
                if (isCollapsedAtStart && comBoxElement.IsExpanded)
                {
                    comBoxElement.Collapse();
                }
            }
        }

        protected List<string> GetComboBoxItemNameList(IComboBoxElement comBoxElement)
        {
            var isCollapsedAtStart = comBoxElement.IsCollapsed;
            if (isCollapsedAtStart)
                comBoxElement.Expand();
            var nameList = comBoxElement.GetItems().Select(item => item.Name).ToList();
            if (isCollapsedAtStart && comBoxElement.IsExpanded)
            {
                comBoxElement.Collapse();
            }
            return nameList;
        }
    }
}
