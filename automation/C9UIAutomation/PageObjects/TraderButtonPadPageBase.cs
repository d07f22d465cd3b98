/*
 * Models the trader button pad. The constructor waits for the ButtonPadSection and stores it as
 * Element, and the trader-button and page-title lists are scoped to that element through
 * Locate.ByElement. A page is found by reading each page panel's title through PageTitlePageBase
 * and parsing it with TryParsePageLabel or TryParsePageNumber, inside a search handed to
 * IsTrueBeforeTimeOut. Other getters wait for edit-mode controls, navigation buttons, drag targets
 * and function-key containers by automation id. Factory methods wrap found elements in child page
 * objects that share this page's WindowElement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class TraderButtonPadPageBase : PageBase
    {
        /// <summary>
        /// Both are read from the ButtonPadSection element, not from any single trader button.
        /// </summary>
        internal string ItemType => Element.ItemType;
        internal string ItemStatus => Element.ItemStatus;

        /// <summary>
        /// The constructor is protected, so only derived page classes create a pad, and each one
        /// waits for ButtonPadSection to be present.
        /// </summary>
        protected TraderButtonPadPageBase(IWindowElement windowElement) : base(windowElement)
        {
            Element = WaitCreateElement<IElement>(Locate.ByAutomationId("ButtonPadSection", ReferenceType.Absolute));
        }

        /// <summary>
        /// Looked up as a button element but returned as a plain IElement.
        /// </summary>
        internal IElement GetPagesPanel()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ButtonPadPagePagesPanel"));
        }

        /// <summary>
        /// The container is the pages panel and the items are its ButtonPadPagePagePanel children;
        /// both GetPagePanelElement overloads walk this list.
        /// </summary>
        internal IElementList<IElement> GetPagePanelsElementList()
        {
            return WaitCreateElementList<IElement>(Locate.ByAutomationId("ButtonPadPagePagesPanel"), Locate.ByAutomationId("ButtonPadPagePagePanel"));
        }

        /// <summary>
        /// Finds the page panel whose title parses to the given label. The search runs in a lambda
        /// handed to IsTrueBeforeTimeOut with 30000 and 100. Each time the lambda runs, it rebuilds
        /// the panel list and reads the titles in order. Any exception, such as a title with no
        /// space making TryParsePageLabel throw, makes that run return false; one such title fails
        /// the whole run even if a later panel matches. "Desk Rates" yields the label "Rates",
        /// while "Page 3" yields no label, so it never matches here.
        /// </summary>
        internal IElement GetPagePanelElement(string pageLabel)
        {
            IElement pageElement = null;
            if (!DrameNix.Common.Automation.Utils.IsTrueBeforeTimeOut(() =>
            {
                try
                {
                    pageElement = GetPagePanelsElementList().GetItems().FirstOrDefault(page =>
                    {
                        string actualPageLabel;
                        return TryParsePageLabel(GetPageTitlePageBase(page).GetTitleText().Text, out actualPageLabel) &&
                               actualPageLabel != null && actualPageLabel == pageLabel;
                    });
                    return pageElement != null;
                }
                catch
                {
                    return false;
                }
            }, 30000, 100) || pageElement == null)
            {
                // Thrown when the helper reports failure or pageElement is still null, so callers
                // get a found panel or an exception, never null.
                throw new Exception("Page " + pageLabel + " not found."); 
            }

            return pageElement;
        }

        /// <summary>
        /// Same search as the label overload, but it matches by number. "Page 3" and "3 Rates" both
        /// parse to 3, so a labelled page can also match a number.
        /// </summary>
        internal IElement GetPagePanelElement(int pageNumber)
        {
            IElement pageElement = null;
            if (!DrameNix.Common.Automation.Utils.IsTrueBeforeTimeOut(() =>
            {
                try
                {
                    pageElement = GetPagePanelsElementList().GetItems().FirstOrDefault(page =>
                    {
                        int actualPageNumber;
                        return TryParsePageNumber(GetPageTitlePageBase(page).GetTitleText().Text, out actualPageNumber) && actualPageNumber == pageNumber;
                    });
                    return pageElement != null;
                }
                catch
                {
                    return false;
                }
            }, 30000, 100) || pageElement == null)
            {
                throw new Exception($"Page {pageNumber} not found.");
            }

            return pageElement;
        }

        /// <summary>
        /// Splits the title at its first space, and a title with no space throws instead of
        /// returning false. If the first word is "Page", the method returns false with a null
        /// label. Otherwise everything after the first space is the label; for example, "12 Desk
        /// Rates" gives "Desk Rates".
        /// </summary>
        protected bool TryParsePageLabel(string title, out string pageLabel)
        {
            var i = title.IndexOf(' ');
            if (i == -1)
                throw new Exception("the string " + title + " is not a page title");

            if (!title.Substring(0, i).Equals("Page") && title.Length >= i + 1)
            {
                pageLabel = title.Substring(i + 1);
                return true;
            }
            pageLabel = null;
            return false;
        }

        /// <summary>
        /// Parses the text after "Page" when the title starts with that word, otherwise the first
        /// word. "Page 7" and "7 Rates" both give 7, while "Rates Desk" returns false with 0. A
        /// title with no space throws.
        /// </summary>
        protected bool TryParsePageNumber(string title, out int pageNumber)
        {
            var i = title.IndexOf(' ');
            if (i == -1)
                throw new Exception("the string " + title + " is not a page title");

            return int.TryParse(title.Substring(0, i).Equals("Page") ? title.Substring(i + 1) : title.Substring(0, i), out pageNumber);
        }

        /// <summary>
        /// The decision rests on the out element, not the returned flag: a null element throws, so
        /// callers get the flex panel or an exception.
        /// </summary>
        internal IElement GetFlexPagePanel()
        {
            IElement element;
            TryWaitCreateElement(Locate.ByAutomationId("ButtonBoardPageFlexModePanel", ReferenceType.Absolute), out element);
            if (element == null)
            {
                throw new Exception("Could not find page panel by automation id.");
            }
            return element;
        }

        internal IElement GetFavoritesPagePanel()
        {
            // Located by the visible name FAVORITES rather than by an automation id.
            return WaitCreateElement<IButtonElement>(Locate.ByName("FAVORITES"));
        }

        internal IButtonElement GetPreviousPageButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("PreviousPageBtn"));
        }

        internal IButtonElement GetNextPageButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("NextPageBtn"));
        }

        internal IButtonElement GetEditModeButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("EditModeBtn"));
        }

        internal IButtonElement GetAddPageButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AddPageBtn"));
        }

        internal IButtonElement GetDeletePageButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DeletePageBtn"));
        }

        internal IButtonElement GetDeleteSelectedTraderButtonButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DeleteSelectedBtn"));
        }

        /// <summary>
        /// Cancel and Save are looked up with an absolute reference, unlike the other edit-mode
        /// buttons above.
        /// </summary>
        internal IButtonElement GetCancelButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CancelBtn", ReferenceType.Absolute));
        }

        internal IButtonElement GetSaveButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("SaveBtn", ReferenceType.Absolute));
        }

        /// <summary>
        /// Matches by name first and then checks the AutomationId. An element with that name that
        /// is not a TraderButton causes an exception; no other element with the same name is tried.
        /// </summary>
        internal IDraggableButtonElement GetTraderButtonButton(string label)
        {
            var traderButton = WaitCreateElement<IDraggableButtonElement>(Locate.ByName(label));
            if (traderButton.AutomationId.Equals("TraderButton"))
            {
                return traderButton;
            }
            throw new Exception("Trader button " + label + " not found.");
        }

        /// <summary>
        /// Returns every TraderButton element inside ButtonPadSection.
        /// </summary>
        internal IElementList<IButtonElement> GetTraderButtonList()
        {
            return WaitCreateElementList<IButtonElement>(Locate.ByElement(Element), Locate.ByAutomationId("TraderButton"));
        }

        /// <summary>
        /// Items are matched by name within ButtonPadSection, so the result holds elements named
        /// pageName, not the buttons on that page; GetPageTraderButtonList returns those.
        /// </summary>
        internal IElementList<IButtonElement> GetTraderButtonList(string pageName)
        {
            return WaitCreateElementList<IButtonElement>(Locate.ByElement(Element), Locate.ByName(pageName));
        }

        internal IElementList<IButtonElement> GetPageTraderButtonList(string pageName)
        {
            return WaitCreateElementList<IButtonElement>(Locate.ByName(pageName), Locate.ByAutomationId("TraderButton"));
        }

        /// <summary>
        /// Returns the title elements of all pages inside ButtonPadSection; pass them to
        /// GetPageTitlePageBaseList to read the titles.
        /// </summary>
        internal IElementList<IElement> GetPageTitleList()
        {
            return WaitCreateElementList<IElement>(Locate.ByElement(Element), Locate.ByAutomationId("PageLayoutTitle"));
        }

        internal IElement GetAdvancedSettingsPageElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("TraderButtonAdvancedSettingsPage", ReferenceType.Absolute));
        }

        internal PagesPanelPageBase GetPagesPanelPageBase(IElement element)
        {
            return new PagesPanelPageBase(WindowElement, element);
        }

        internal PagePanelPageModePage GetPagePanelPageModePage(IElement element)
        {
            return new PagePanelPageModePage(WindowElement, element);
        }

        internal PagePanelFlexModePage GetPagePanelFlexModePage(IElement element)
        {
            return new PagePanelFlexModePage(WindowElement, element);
        }

        /// <summary>
        /// A lazy iterator: wrappers are created as the sequence is enumerated, and enumerating it
        /// again creates new wrappers.
        /// </summary>
        internal IEnumerable<PagePanelPageBase> GetPagePanelPageBaseList(IEnumerable<IElement> elementList)
        {
            foreach (var element in elementList)
            {
                yield return new PagePanelPageBase(WindowElement, element);
            }
        }

        internal PageTitlePageBase GetPageTitlePageBase(IElement element)
        {
            return new PageTitlePageBase(WindowElement, element);
        }

        /// <summary>
        /// Lazy in the same way as GetPagePanelPageBaseList.
        /// </summary>
        internal IEnumerable<PageTitlePageBase> GetPageTitlePageBaseList(IEnumerable<IElement> elementList)
        {
            foreach (var element in elementList)
            {
                yield return new PageTitlePageBase(WindowElement, element);
            }
        }

        internal TraderButtonPageBase GetTraderButtonPageBase(IElement element)
        {
            return new TraderButtonPageBase(WindowElement, element);
        }

        /// <summary>
        /// Also lazy; each IButtonElement is wrapped as it is reached.
        /// </summary>
        internal IEnumerable<TraderButtonPageBase> GetTraderButtonPageBaseList(IEnumerable<IButtonElement> elementList)
        {
            foreach (var element in elementList)
            {
                yield return new TraderButtonPageBase(WindowElement, element);
            }
        }

        /// <summary>
        /// Returns a plain TraderButtonSettingsPageBase, whereas the context panel's method of the
        /// same name builds a TraderButtonSettingsPage.
        /// </summary>
        internal TraderButtonSettingsPageBase GetTraderButtonSettingsPageBase()
        {
            return new TraderButtonSettingsPageBase(WindowElement);
        }

        /// <summary>
        /// Typed as a border element and located with an absolute reference, like the two drag
        /// targets below.
        /// </summary>
        internal IBorderElement GetExpandCollapseCallWell()
        {
            return WaitCreateElement<IBorderElement>(Locate.ByAutomationId("ButtonPadPageExpandCollapseCallWell", ReferenceType.Absolute));
        }

        internal IElement GetRightDragToElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ButtonPadPageDragToRight", ReferenceType.Absolute));
        }

        internal IElement GetLeftDragToElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ButtonPadPageDragToLeft", ReferenceType.Absolute));
        }

        internal IElement GetButtonPadPageElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ButtonBoardPage", ReferenceType.Absolute));
        }

        internal ITextElement GetSelectButtonsCountTextElement()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("EditModeButtonsSelectedCountText"));
        }

        /// <summary>
        /// Maps each FunctionButton value to its key container. Any other value throws
        /// ArgumentOutOfRangeException naming the argument.
        /// </summary>
        internal IElement GetFunctionButtonElement(DrameNix.Common.Automation.FunctionButton functionButton)
        {
            switch (functionButton)
            {
                case DrameNix.Common.Automation.FunctionButton.Left:
                    return WaitCreateElement<IElement>(Locate.ByAutomationId("ButtonPadLeftFunctionKeyContainer"));
                case DrameNix.Common.Automation.FunctionButton.Center:
                    return WaitCreateElement<IElement>(Locate.ByAutomationId("ButtonPadMiddleFunctionKeyContainer"));
                case DrameNix.Common.Automation.FunctionButton.Right:
                    return WaitCreateElement<IElement>(Locate.ByAutomationId("ButtonPadRightFunctionKeyContainer"));
                default:
                    throw new ArgumentOutOfRangeException(nameof(functionButton), functionButton, null);
            }
        }
    }
}
