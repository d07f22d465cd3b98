/*
 * Page objects for the rows of a chip-style search, built on a row element inside a window. A
 * plain result row can be selected and checked for being a header. A selected chip can be removed
 * and read for its name. Two result subclasses read their name and enabled state from a text
 * element, each found by its own automation id. That id is the only difference between them.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects.SettingsPages
{
    public class ChippedSearchSearchResultPage : SearchResultPageBase
    {
        internal ChippedSearchSearchResultPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        public void Select()
        {
            // Polls Element.IsEnabled every 100 ms for up to 5000 ms before the click, so a row
            // that is still loading gets time to become active.
            Utils.IsTrueBeforeTimeOut(() => 
                Element.IsEnabled, 
                5000,
                100);

            GetButton().Click();

            // The 200 ms pause after the click gives the next step time to see the row as
            // selected.
            System.Threading.Thread.Sleep(200);
        }

        public bool IsHeader {
            get {
                // Matches "header" anywhere in the button's automation name after invariant
                // lower-casing. For example, "Group Header" and "HEADERS" both count.
                return GetButton().Name.ToLowerInvariant().Contains("header");
            }
        }
    }

    public class ChippedSearchSelectedSearchResultPage : NeighborSelectedSearchResultPageBase, IChippedSearchSelectedSearchResultPage
    {
        internal ChippedSearchSelectedSearchResultPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        public void Remove()
        {
            // Same wait as Select: up to 5 s, checked every 100 ms, for the chip to be enabled.
            Utils.IsTrueBeforeTimeOut(() =>
                Element.IsEnabled,
                5000,
                100);

            // Uses an automation Invoke on the chip's remove button rather than a mouse click.
            GetRemoveNeigborButton().Invoke();
        }

        public string TileName
        {
            get
            {
                return GetNeighborNameText().Text;
            }
        }
    }

    public class ContactShareTargetChippedSearchSearchResultPage : ChippedSearchSearchResultPage, IChippedSearchSearchResultsPage
    {
        internal ContactShareTargetChippedSearchSearchResultPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        public ITextElement GetTextElement()
        {
            // WaitCreateElement waits for the entry with this automation id inside the row.
            // TileName and IsEnabled each look it up again on every read.
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("ContactsPageShareGroupsAndIndividualsResultEntry"));
        }

        public string TileName
        {
            get
            {
                return GetTextElement().Text;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return GetTextElement().IsEnabled;
            }
        }
    }

    public class NeighborChippedSearchSearchResultPage : ChippedSearchSearchResultPage, IChippedSearchSearchResultsPage
    {
        internal NeighborChippedSearchSearchResultPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        public ITextElement GetTextElement()
        {
            // Same pattern as the contact-share row, but it locates the chip name text by its own
            // automation id.
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("SearchChipName"));
        }
        public string TileName
        {
            get
            {
                return GetTextElement().Text;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return GetTextElement().IsEnabled;
            }
        }
    }
}
