/*
 * Holds the element lookups for the global search dialog and for single entries in its result
 * list. GlobalSearchPageBase first resolves a named child window of the given window and uses it
 * as its own window, then anchors on the SearchArea element. GlobalSearchResultPageBase wraps one
 * list item and reads its type and status from the GlobalSearchResultItemPage button inside it.
 * The Try variants report whether an optional button exists instead of waiting for it.
 */
using System;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class GlobalSearchPageBase : PageBase
    {
        public GlobalSearchPageBase(IWindowElement windowElement) : base(GetWindowElement(windowElement))
        {
            Element = WaitCreateElement<IElement>(
                Locate.ByAutomationId("SearchArea", ReferenceType.Absolute)
            );
        }

        /// <summary>
        /// Static because it has to run before the base constructor. A temporary PageBase over the
        /// outer window performs the name lookup, and the window it finds becomes this page's
        /// WindowElement.
        /// </summary>
        internal static IWindowElement GetWindowElement(IWindowElement windowElement)
        {
            return new PageBase(windowElement)
                .WaitCreateElement<IWindowElement>(
                    Locate.ByName("C9MessageDialog")
            );
        }

        #region Elements
        internal IButtonElement GetCloseButton()
        {
            return WaitCreateElement<IButtonElement>(
                Locate.ByAutomationId("SettingsCloseBlk"));
        }

        internal ITextBoxElement GetSearchTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(
                Locate.ByAutomationId("SearchTextBox"));
        }

        /// <summary>
        /// Same automation id as GetSearchResultListElement. This variant gives list operations
        /// such as items and selection, while the other is used to read ItemStatus.
        /// </summary>
        internal IListBoxElement GetSearchResultList()
        {
            return WaitCreateElement<IListBoxElement>(
                Locate.ByAutomationId("SearchResultList"));
        }

        internal IElement GetSearchResultListElement()
        {
            return WaitCreateElement<IElement>(
                Locate.ByAutomationId("SearchResultList"));
        }

        /// <summary>
        /// Reports through TryCreateElement whether any result item is present, discarding the
        /// element itself.
        /// </summary>
        internal bool HasSearchResult()
        {
            return TryCreateElement<IElement>(
                Locate.ByAutomationId("GlobalSearchResultItemPage"), out var _);
        }

        #endregion

        #region Factory
        internal GlobalSearchResultPageBase GetGlobalSearchResultPageBase(IElement element)
        {
            return new GlobalSearchResultPageBase(WindowElement, element);
        }
        #endregion
    }

    public class GlobalSearchResultPageBase : PageBase
    {
        #region CTOR
        /// <summary>
        /// Element is assigned the given list item instead of being located, so each result page is
        /// tied to one specific row.
        /// </summary>
        public GlobalSearchResultPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            Element = element;
        }
        #endregion

        #region Internal
        /// <summary>
        /// GlobalSearchPage maps this string with ToGlobalSearchResultType to choose which result
        /// page class to create.
        /// </summary>
        internal string Type => GetButtonElement().ItemType;

        internal string Status => GetButtonElement().ItemStatus;

        /// <summary>
        /// Returns true only if the named dialog window is a child of WindowElement and it holds a
        /// SearchArea element. The null check on the out value comes before that value is wrapped
        /// in a new Element.
        /// </summary>
        internal bool IsGlobalSearchOpened()
        {
            return WindowElement.TryFindChildElement(Locate.ByName("C9MessageDialog"), out var windowAutomationElement)
                && windowAutomationElement != null
                && new Element(windowAutomationElement, WindowElement.InputMode)
                    .TryFindElement(Locate.ByAutomationId("SearchArea"), out var automationElement);
            
        }
        #endregion

        #region Elements
        /// <summary>
        /// Located by the stored Element itself, giving a list-item view of the same row.
        /// </summary>
        internal IListBoxItemElement GetListBoxItemElement()
        {
            return WaitCreateElement<IListBoxItemElement>(
                Locate.ByElement(Element));
        }

        internal IButtonElement GetButtonElement()
        {
            return WaitCreateElement<IButtonElement>(
                Locate.ByAutomationId("GlobalSearchResultItemPage"));
        }

        internal ITextElement GetItemHeaderText()
        {
            return WaitCreateElement<ITextElement>(
                Locate.ByAutomationId("GlobalSearchResultHeader"));
        }

        internal ITextElement GetMessageText()
        {
            return WaitCreateElement<ITextElement>(
                Locate.ByAutomationId("GlobalSearchResultMessage"));
        }

        internal ITextElement GetItemFooterText()
        {
            return WaitCreateElement<ITextElement>(
                Locate.ByAutomationId("GlobalSearchResultFooter"));
        }

        internal IButtonElement GetAddButton()
        {
            return WaitCreateElement<IButtonElement>(
                Locate.ByAutomationId("GlobalSearchResultAddButton"));
        }

        internal bool TryGetAddButton(out IButtonElement result)
        {
            return TryCreateElement(
                Locate.ByAutomationId("GlobalSearchResultAddButton"), out result);
        }

        internal IButtonElement GetCallButton()
        {
            return WaitCreateElement<IButtonElement>(
                Locate.ByAutomationId("GlobalSearchResultCallButton"));
        }

        internal IButtonElement GetActionButton()
        {
            return WaitCreateElement<IButtonElement>(
                Locate.ByAutomationId("GlobalSearchResultActionButton"));
        }

        internal bool TryGetActionButton(out IButtonElement result)
        {
            return TryCreateElement(
                Locate.ByAutomationId("GlobalSearchResultActionButton"), out result);
        }

        internal bool TryGetCallButton(out IButtonElement result)
        {
            return TryCreateElement(
                Locate.ByAutomationId("GlobalSearchResultCallButton"), out result);
        }

        internal IButtonElement GetRemoveButton()
        {
            return WaitCreateElement<IButtonElement>(
                Locate.ByAutomationId("GlobalSearchResultRemoveButton"));
        }
        #endregion
    }
}
