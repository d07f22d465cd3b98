/*
 * Page object for the add-a-contact form: the constructor anchors it on the AddContact element,
 * and each getter returns one control of the form, found by automation ID. Getters that return an
 * element directly serve controls the tests expect to exist. The bool-returning methods with out
 * parameters let a test check whether an optional item is currently present, such as a validation
 * message or the add-number button. Phone rows come back as a list of panels, and the page-label
 * box is offered both as a plain text box and wrapped as an autocomplete control.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.Controls;

namespace C9UIAutomation.PageObjects
{
    public class AddOrEditAContactPageBase : PageBase
    {
        internal AddOrEditAContactPageBase(IWindowElement windowElement) : base(windowElement)
        {
            // Element is set here, before any getter runs; every getter below passes
            // ReferenceType.Relative without naming a root.
            Element = WaitCreateElement<IElement>(Locate.ByAutomationId("AddContact"));
        }

        internal IScrollViewerElement GetScrollViewer()
        {
            return WaitCreateElement<IScrollViewerElement>(Locate.ByAutomationId("AddAContactScrollViewer", ReferenceType.Relative));
        }

        internal IButtonElement GetCloseButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AddAContactPageCloseButton", ReferenceType.Relative));
        }

        internal ITextBoxElement GetFirstNameTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("AddAContactFirstName", ReferenceType.Relative));
        }

        internal bool TryGetFirstNameValidationMessageText(out ITextElement textElement)
        {
            // Callers should read textElement only when the result is true, since false means the
            // first-name validation message was not found.
            return TryCreateElement(Locate.ByAutomationId("AddAContactFirstNameValidationMessage", ReferenceType.Relative), out textElement);
        }

        internal ITextBoxElement GetLastNameTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("AddAContactLastName", ReferenceType.Relative));
        }

        internal bool TryGetLastNameValidationMessageText(out ITextElement textElement)
        {
            return TryCreateElement(Locate.ByAutomationId("AddAContactLastNameValidationMessage", ReferenceType.Relative), out textElement);
        }

        /// <summary>
        /// Despite the Get prefix this follows the Try pattern and returns whether the
        /// invalid-number message is present; CreateContactPhonePanelPageBase looks up the same
        /// automation ID for a single phone row.
        /// </summary>
        internal bool GetValidNumberValidationMessageText(out ITextElement textElement)
        {
            return TryCreateElement(Locate.ByAutomationId("AddAContactInvalidNumberMessage", ReferenceType.Relative), out textElement);
        }

        internal bool GetDuplicateTypeValidationMessageText(out ITextElement textElement)
        {
            return TryCreateElement(Locate.ByAutomationId("AddAContactDuplicateTypeMessage", ReferenceType.Relative), out textElement);
        }

        /// <summary>
        /// The first locator names the panel host and the second each phone-number panel inside it,
        /// so the list holds one element per phone row.
        /// </summary>
        internal IElementList<IElement> GetPhoneNumberPanelList()
        {
            return WaitCreateElementList<IElement>(Locate.ByAutomationId("AddAContactAddPhoneNumbers", ReferenceType.Relative), Locate.ByAutomationId("AddAContactAddPhoneNumber", ReferenceType.Relative));
        }

        /// <summary>
        /// Uses the Try pattern, so a test can detect when the add-number button is not shown
        /// instead of failing on the lookup.
        /// </summary>
        internal bool TryGetAddPhoneNumberButton(out IButtonElement button)
        {
            return TryCreateElement(Locate.ByAutomationId("AddAContactAddNumberButton", ReferenceType.Relative), out button);
        }

        /// <summary>
        /// Wraps the same text box that GetSpeedDialPageComboBox returns, so both work on the
        /// AddAContactPageLabel control; the wrapper also receives WindowElement.
        /// </summary>
        internal AutoCompleteTextBox<PageItemPage> GetAutoCompleteTextBox()
        {
            return new AutoCompleteTextBox<PageItemPage>(WindowElement, GetSpeedDialPageComboBox());
        }

        internal ITextBoxElement GetSpeedDialPageComboBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("AddAContactPageLabel", ReferenceType.Relative));
        }

        internal IComboBoxElement GetSpeedDialPreferredLineComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AddAContactPreferredLine", ReferenceType.Relative));
        }

        internal IComboBoxElement GetVisibilityComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("AddAContactVisibleTo", ReferenceType.Relative));
        }

        internal bool TryGetShareTargetSearchBox(out IElement searchBoxElement)
        {
            return TryCreateElement(Locate.ByAutomationId("ContactsPageChippedSearch", ReferenceType.Relative), out searchBoxElement);
        }

        internal IButtonElement GetClearAllButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AddAContactClearAllBtn", ReferenceType.Relative));
        }

        internal IButtonElement GetCancelButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AddAContactCancelBtn", ReferenceType.Relative));
        }

        internal IButtonElement GetCreateButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("AddAContactSaveBtn", ReferenceType.Relative));
        }
    }
}
