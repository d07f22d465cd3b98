/*
 * Locates the controls of the create-an-invitation dialog for derived page objects, with one
 * internal getter per control. Most getters build a locator and call WaitCreateElement each time
 * they run, so callers see the control as it currently is rather than a kept reference. Most
 * locators are by automation id. The close button and the page context list are marked
 * ReferenceType.Absolute, and the inner TextBlock search is relative to an element the caller
 * passes.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.Controls;

namespace C9UIAutomation.PageObjects
{
    public class CreateAnInvitationCommunityPageBase : PageBase
    {
        protected CreateAnInvitationCommunityPageBase(IWindowElement windowsElement, IElement element)
                : base(windowsElement)
        {
            this.Element   = element;
        }

        internal IComboBoxElement GetFromComboBox()
        {
            var locator = Locate.ByAutomationId("InvitationMyGroupCmb");
            return WaitCreateElement<IComboBoxElement>(locator);
        }

        internal  ITextElement GetToText()
        {
            var locator = Locate.ByAutomationId("InvitationCPGroupBox");
            return WaitCreateElement<ITextElement>(locator);
        }

        internal IComboBoxElement GetConnectionTypeDropDown()
        {
            var locator = Locate.ByAutomationId("InvitationConnTypeCmb");
            return WaitCreateElement<IComboBoxElement>(locator);
        }

        internal ITextElement GetInnerTextBlock(IElement element)
        {
            // Finds a TextBlock relative to the element passed in, so the caller chooses which
            // container's label is read.
            var locator = Locate.ByClassName("TextBlock", ReferenceType.Relative, element);
            return WaitCreateElement<ITextElement>(locator);
        }

        internal ITextBoxElement GetButtonLabelForYourFirmTextBox()
        {
            var locator = Locate.ByAutomationId("InvitationMyLabelBox");
            return WaitCreateElement<ITextBoxElement>(locator);
        }

        internal ITextBoxElement GetButtonLabelForCounterpartyFirmTextBox()
        {
            var locator = Locate.ByAutomationId("InvitationCPLabelBox");
            return WaitCreateElement<ITextBoxElement>(locator);
        }

        internal IButtonElement GetDoneButton()
        {
            var locator = Locate.ByAutomationId("InvitationDoneBtn");
            return WaitCreateElement<IButtonElement>(locator);
        }

        internal IButtonElement GetCloseButton()
        {
            // Marked Absolute, like the context list check below and unlike the dialog's other
            // controls.
            var locator = Locate.ByAutomationId("SimpleChildWindowCloseButton", ReferenceType.Absolute);
            return WaitCreateElement<IButtonElement>(locator);
        }

        internal bool HasPageSelectContext()
        {
            var locator =  Locate.ByAutomationId("TargetContextMenuListBox", ReferenceType.Absolute);
            // Uses TryCreateElement and discards the found element, so it reports only whether the
            // page context list is present, as a bool, instead of waiting for it like the other
            // getters.
            return TryCreateElement<IElement>(locator, out _);
        }

        internal IButtonElement GetPageSelectButton()
        {
            var locator = Locate.ByAutomationId("AutoCompleteCaret");
            return WaitCreateElement<IButtonElement>(locator);
        }

        internal AutoCompleteTextBox<PageItemPage> GetAutoCompleteTextBox()
        {
            // A new AutoCompleteTextBox wrapper is built over the SelectedPage box on each call;
            // GetSelectedPageTextBox below supplies that element.
            return new AutoCompleteTextBox<PageItemPage>(WindowElement, GetSelectedPageTextBox());
        }

        internal ITextBoxElement GetSelectedPageTextBox()
        {
            var locator = Locate.ByAutomationId("SelectedPage");
            return WaitCreateElement<ITextBoxElement>(locator);
        }
    }
}
