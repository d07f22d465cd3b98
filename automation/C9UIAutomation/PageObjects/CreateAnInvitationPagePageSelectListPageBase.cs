/*
 * Page object for a page-select drop-down: it finds the caret button and the selection list by
 * automation ID with ReferenceType.Absolute, and GetInnerText reads a TextBlock under a given
 * element.
 */
using System.Diagnostics.CodeAnalysis;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateAnInvitationPagePageSelectListPageBase : PageBase
    {
        #region Constructors
        public CreateAnInvitationPagePageSelectListPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        #endregion

        #region Fields and Methods

        /// <summary>
        /// The lookup is rooted at the given element, so the TextBlock found is one inside that
        /// element.
        /// </summary>
        internal ITextElement GetInnerText(IElement element)
        {
            return WaitCreateElement<ITextElement>(Locate.ByClassName("TextBlock", rootElement: element));
        }

        internal IButtonElement GetPageSelectButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AutoCompleteCaret", ReferenceType.Absolute));
        }

        internal ISelectionListBoxElement PageSelectList()
        {
            return WaitCreateElement<ISelectionListBoxElement>(Locate.ByAutomationId("TargetContextMenuListBox", ReferenceType.Absolute));
        }

        /// <summary>
        /// Checks the same list ID as PageSelectList without keeping the element, so the list's
        /// presence can be tested before fetching it.
        /// </summary>
        internal bool HasPageSelectContext()
        {
            return TryCreateElement(Locate.ByAutomationId("TargetContextMenuListBox", ReferenceType.Absolute), out IElement _);
        }
        #endregion
    }
}
