/*
 * Holds two page objects: a ChainablePage for confirming a new button, and an item page for
 * entries of its page auto-complete box. The confirmation page locates the near-end and far-end
 * label text boxes and the create button. It wraps the auto-complete element in an
 * AutoCompleteTextBox whose type argument is the item page. GetItemPage builds that item page
 * around a given element.
 */
using System.Diagnostics.CodeAnalysis;
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.Controls;

namespace C9UIAutomation.PageObjects
{
    public class CreateButtonConfirmationPageBase : ChainablePage
    {
        #region Constructors
        public CreateButtonConfirmationPageBase(IWindowElement windowElement) : base(windowElement)
        {
        }
        #endregion

        #region Fields and Methods
        internal ITextBoxElement GetNearEndButtonLabelTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("NearEndButtonLabelTextBox"));
        }

        internal ITextBoxElement GetFarEndButtonLabelTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("FarEndLabelTextBox"));
        }

        /// <summary>
        /// Returns the raw auto-complete element; GetPageAutoCompleteTextBox calls this and wraps
        /// the result.
        /// </summary>
        internal IElement GetSetPageAutoCompleteTextBox()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("PageAutoCompleteTextBox"));
        }

        /// <summary>
        /// Builds a new wrapper on each call, locating the element again and sharing this page's
        /// WindowElement.
        /// </summary>
        internal AutoCompleteTextBox<CreateButtonConfirmationPageItemPageBase> GetPageAutoCompleteTextBox()
        {
            return new AutoCompleteTextBox<CreateButtonConfirmationPageItemPageBase>(
                WindowElement, GetSetPageAutoCompleteTextBox());
        }

        internal IButtonElement GetCreateButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CreateButton"));
        }

        /// <summary>
        /// Public, unlike the other members; it creates a new item page over the given element and
        /// does no lookup itself.
        /// </summary>
        public CreateButtonConfirmationPageItemPageBase GetItemPage(IElement item)
        {
            return new CreateButtonConfirmationPageItemPageBase(WindowElement, item);
        }
        #endregion
    }

    /// <summary>
    /// Item page bound to one element; its only getter looks up the PageName text.
    /// </summary>
    public class CreateButtonConfirmationPageItemPageBase : PageBase
    {
        #region Constructors
        public CreateButtonConfirmationPageItemPageBase(IWindowElement windowElement, IElement element): base(windowElement, element)
        {            
        }
        #endregion

        #region Fields and Methods
        internal ITextElement GetNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("PageName"));
        }
        #endregion
    }
}
