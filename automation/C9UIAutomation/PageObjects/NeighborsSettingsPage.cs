/*
 * Drives the neighbor settings page: toggles, the save and add buttons, a chipped search for
 * candidates and the list of current neighbors. Nearly every member first waits for the page
 * element to become enabled, then reads or acts on a control. Toggle setters click only when the
 * state differs, and the setters return the page so calls can be chained. Found elements are
 * wrapped in NeighborPage or search-result page objects built with the same window element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.SettingsPages;

namespace C9UIAutomation.PageObjects
{
    public class NeighborsSettingsPage : NeighborSettingsPageBase, INeighborSettingsPage
    {
        public NeighborsSettingsPage(IWindowElement windowElement)
            : base(windowElement)
        {
        }

        /// <summary>
        /// Both the getter and the setter go through the enabled wait; setting delegates to
        /// SetShowChangeNeighborSettingPromptAtLogin, so assigning the current value causes no
        /// click.
        /// </summary>
        public bool ShowChangeNeighborSettingPromptAtLoginEnabled
        {
            get
            {
                WaitForNeighborPageToBeEnabled();
                return GetShowChangeNeighborSettingPromptAtLoginToggleButton().Checked;
            }
            set { SetShowChangeNeighborSettingPromptAtLogin(value); }
        }

        public bool IsOpened()
        {
            ITextElement neighborTextElement;
            // True only when the panel lookup succeeds, gives a non-null element, and that element
            // is displayed; short-circuiting keeps Displayed from being read after a failed
            // lookup.
            return TryGetNeighborPanelElement(out neighborTextElement) && neighborTextElement != null
                   && neighborTextElement.Displayed;
        }

        public INeighborSettingsPage SetAnyNeighborEnabled(bool on)
        {
            WaitForNeighborPageToBeEnabled();
            // Comparing first makes the call idempotent: with on set to true and the toggle
            // already checked, nothing is clicked, whereas a click would flip it back off.
            if (GetAnyNeighborToggle().Checked != on)
            {
                GetAnyNeighborToggle().Click();
            }
            return this;
        }

        public INeighborSettingsPage SetShowChangeNeighborSettingPromptAtLogin(bool enabled)
        {
            WaitForNeighborPageToBeEnabled();
            var toggleButton = GetShowChangeNeighborSettingPromptAtLoginToggleButton();
            if (toggleButton.Checked != enabled)
            {
                toggleButton.Click();
            }
            return this;
        }

        public bool GetIsAnyNeighborToggleToggledOn()
        {
            WaitForNeighborPageToBeEnabled();
            return GetAnyNeighborToggle().Checked;
        }

        public bool GetIsSaveNeighborsSettingsButtonEnabled()
        {
            WaitForNeighborPageToBeEnabled();
            return GetSaveNeighborsButton().Enabled;
        }

        public INeighborSettingsPage SaveNeighborsSettings()
        {
            WaitForNeighborPageToBeEnabled();
            GetSaveNeighborsButton().Invoke();
            return this;
        }

        public bool GetIsAddNeighborButtonEnabled()
        {
            WaitForNeighborPageToBeEnabled();
            return GetAddNeighborsButton().Enabled;
        }

        public INeighborSettingsPage AddNeighbors()
        {
            WaitForNeighborPageToBeEnabled();
            IButtonElement button = GetAddNeighborsButton();
            // Unlike the general page wait, this one throws if the Add button is still disabled
            // when Utils.IsTrueBeforeTimeOut gives up, so Invoke is reached only once the button
            // has reported enabled.
            if (!Utils.IsTrueBeforeTimeOut(() => button.Enabled, 10000, 100))
            {
                throw new Exception("The Add button was not enabled");
            }
            button.Invoke();
            return this;
        }

        public INeighborSettingsPage Search(string text)
        {
            WaitForNeighborPageToBeEnabled();
            GetChippedSearchControlPage().Search(text);
            return this;
        }

        public IEnumerable<IChippedSearchSearchResultsPage> GetNeighborSearchResults(string text)
        {
            WaitForNeighborPageToBeEnabled();
            // Each call runs a new search for text before reading the results, so
            // GetFirstSearchResultPage and GetSearchResultAtIndexPage search again every time they
            // are called.
            return GetChippedSearchControlPage().Search(text).GetItemList(ElementToNeighborSearchResultPage);
        }

        private void WaitForNeighborPageToBeEnabled()
        {
            // The bool result is not used: the wait only delays, and callers go on to the control
            // whether or not the page became enabled.
            Utils.IsTrueBeforeTimeOut(() => Element.IsEnabled, 5000, 100);
        }

        private IChippedSearchSearchResultsPage ElementToNeighborSearchResultPage(IElement element)
        {
            return new NeighborChippedSearchSearchResultPage(WindowElement, element);
        }

        private IChippedSearchSelectedSearchResultPage ElementToSelectedNeighborSearchResultPage(IElement element)
        {
            return new ChippedSearchSelectedSearchResultPage(WindowElement, element);
        }

        public bool HasNeighborSearchResult()
        {
            WaitForNeighborPageToBeEnabled();
            return GetChippedSearchControlPage().HasSearchResult();
        }

        public IEnumerable<IChippedSearchSelectedSearchResultPage> GetSelectedNeighbors()
        {
            WaitForNeighborPageToBeEnabled();
            return GetChippedSearchControlPage().GetSelectedItemList(ElementToSelectedNeighborSearchResultPage)
                .ToList();
        }

        public IChippedSearchSelectedSearchResultPage GetSelectedNeighbor(string name)
        {
            WaitForNeighborPageToBeEnabled();
            // Matches TileName exactly and returns null when no selected neighbor has that name.
            return GetSelectedNeighbors().FirstOrDefault(x => x.TileName == name);
        }

        public IChippedSearchSearchResultsPage GetFirstSearchResultPage(string text)
        {
            WaitForNeighborPageToBeEnabled();
            // First throws InvalidOperationException when the search finds nothing.
            return GetNeighborSearchResults(text).First();
        }

        public IChippedSearchSearchResultsPage GetSearchResultAtIndexPage(string text, int index)
        {
            WaitForNeighborPageToBeEnabled();
            // ElementAt throws ArgumentOutOfRangeException when index is not below the result
            // count.
            return GetNeighborSearchResults(text).ElementAt(index);
        }

        /// <summary>
        /// An iterator: the wait and the list lookup run only when enumeration starts, and each
        /// pass re-reads the list and builds fresh NeighborPage objects.
        /// </summary>
        public IEnumerable<INeighborPage> GetNeighbors()
        {
            WaitForNeighborPageToBeEnabled();
            IElementList<IElement> neighborList = GetNeighborList();
            foreach (var element in neighborList.GetItems())
            {
                yield return new NeighborPage(WindowElement, element);
            }
        }

        public INeighborSettingsPage RemoveAllNeighbors()
        {
            WaitForNeighborPageToBeEnabled();
            foreach (var element in GetNeighborList().GetItems())
            {
                var page = new NeighborPage(WindowElement, element);
                page.Remove();
            }
            return this;
        }

        public INeighborPage GetNeighborAtIndexPage(int index)
        {
            WaitForNeighborPageToBeEnabled();
            return GetNeighbors().ElementAt(index);
        }

        public INeighborPage GetNeighborPage(string name)
        {
            WaitForNeighborPageToBeEnabled();
            // Returns null when no neighbor's NeighborName equals name.
            return GetNeighbors().FirstOrDefault(n => n.NeighborName == name);
        }
    }
}
