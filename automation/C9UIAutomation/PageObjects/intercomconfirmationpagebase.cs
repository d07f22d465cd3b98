/*
 * Page objects for the intercom confirmation dialog, which is found by absolute automation id when
 * the page object is built, and for the entries of its page picker. The dialog exposes the button
 * label fields and the OK, cancel and close buttons. It also provides an AutoCompleteTextBox over
 * the SelectedPage text box, whose items are read as PageItemPage objects.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.Controls;

namespace C9UIAutomation.PageObjects
{
    public class IntercomConfirmationPageBase : PageBase
    {
        /// <summary>
        /// Returns the dialog element's ItemType as it is.
        /// </summary>
        internal string Type => Element.ItemType;

        internal IntercomConfirmationPageBase(IWindowElement windowElement) : base(windowElement)
        {
            // The root is located here because only the window is passed to the base constructor.
            Element = WaitCreateElement<IElement>(Locate.ByAutomationId("IntercomConfirmationPage", ReferenceType.Absolute));
        }

        internal ITextBoxElement GetButtonLabelText()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("NewIntercomInviteButtonName"));
        }

        internal ITextElement GetRecipientButtonLabelText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("RecipientButtonLabelTextBox"));
        }

        internal AutoCompleteTextBox<PageItemPage> GetAutoCompleteTextBox()
        {
            // Each call locates the text box again and wraps it in a new control that shares this
            // window.
            return new AutoCompleteTextBox<PageItemPage>(WindowElement, GetSelectedPageTextBox());
        }

        internal ITextBoxElement GetSelectedPageTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("SelectedPage"));
        }

        internal IButtonElement GetOkButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("NewIntercomInviteOKButton"));
        }

        internal IButtonElement GetCancelButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("NewIntercomInviteCancelButton"));
        }

        internal IButtonElement GetCloseButton()
        {
            // Unlike the OK and cancel buttons, this button is located with an absolute reference.
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("SimpleChildWindowCloseButton", ReferenceType.Absolute));
        }
    }

    /// <summary>
    /// Item type for the page suggestion list; its text comes from the TextBlock-class element
    /// under the item.
    /// </summary>
    internal class PageItemPage : PageBase
    {
        public PageItemPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        internal ITextElement GetPageText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByClassName("TextBlock"));
        }
    }

}
