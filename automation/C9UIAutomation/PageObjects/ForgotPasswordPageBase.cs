/*
 * Exposes finders for the forgot-password form: the username and e-mail text boxes, the submit,
 * cancel and close buttons, and the message element. Each call repeats its lookup through
 * WaitCreateElement, and nothing is cached in this class.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ForgotPasswordPageBase : PageBase
    {
        #region Child Elements

        internal ITextBoxElement GetUsernameTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("ForgotPassUserNameBox", ReferenceType.Relative));
        }

        internal ITextBoxElement GetEmailTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("ForgotPassEmailBox", ReferenceType.Relative));
        }

        internal IButtonElement GetSubmitButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ForgotPassSubmitBtn", ReferenceType.Relative));
        }

        internal IButtonElement GetCancelButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ForgotPassExitBtn", ReferenceType.Relative));
        }

        internal IButtonElement GetMessageText()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ForgotPasswordPageMessageText", ReferenceType.Relative));
        }

        internal IButtonElement GetCloseButton()
        {
            // This finder uses an absolute reference, unlike the other finders here, which are
            // relative.
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("SimpleChildWindowCloseButton", ReferenceType.Absolute));
        }

        #endregion

        /// <summary>
        /// The caller supplies both the window and the page element, and nothing is searched at
        /// construction.
        /// </summary>
        public ForgotPasswordPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
    }
}
