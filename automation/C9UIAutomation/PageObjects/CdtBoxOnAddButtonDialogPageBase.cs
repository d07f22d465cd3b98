/*
 * Page object for the dialog that adds a button. The constructor waits for the dialog root by
 * automation identifier and stores it as Element. Each getter then waits for one control, looked
 * up by its own identifier, and returns it typed as a text-box element.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// The page of the dialog to add a button.
    /// </summary>
    public class CdtBoxOnAddButtonDialogPageBase : PageBase
    {
        internal CdtBoxOnAddButtonDialogPageBase(IWindowElement windowElement)
            : base(windowElement)
        {
            // The absolute reference is used only for this root lookup. The getters below pass no
            // reference type, so they use the default of Locate.ByAutomationId.
            Element = this.WaitCreateElement<IElement>(Locate.ByAutomationId("CdtBoxOnAddButtonDialogPage", ReferenceType.Absolute));
        }

        internal ITextBoxElement GetButtonLabelTextBox()
        {
            return this.WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("CdtBoxOnAddButtonButtonLabelTextBox"));
        }

        internal ITextBoxElement GetPageAutoCompleteTextBoxElement()
        {
            return this.WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("CdtBoxOnAddButtonPageAutoCompleteTextBox"));
        }

        internal ITextBoxElement GetSubmitButton()
        {
            return this.WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("CdtBoxOnAddButtonSubmitButton"));
        }

        /// <summary>
        /// Uses the close button's own automation identifier, distinct from the submit button.
        /// </summary>
        internal ITextBoxElement GetCloseButton()
        {
            return this.WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("CdtBoxOnAddButtonCloseButton"));
        }
    }
}
