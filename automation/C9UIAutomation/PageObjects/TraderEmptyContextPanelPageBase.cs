/*
 * Gives access to the controls of a trader context panel that has no assigned button: the combo
 * box for picking a page for additional lines and the autocomplete box for choosing a call button.
 * Every lookup uses a Relative automation id and waits for the element to appear.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.Controls;

namespace C9UIAutomation.PageObjects
{
    public class TraderEmptyContextPanelPageBase : PageBase
    {
        public TraderEmptyContextPanelPageBase(IWindowElement windowElement) : base(windowElement)
        {
        }

        internal IComboBoxElement GetSelectPageForAdditionalLinesComboBox()
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("SelectPageForAdditionalLinesComboBox", ReferenceType.Relative));
        }

        internal IButtonElement GetEditPageCallButtonListAutoCompleteTextBox()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("SelectButtontextBox", ReferenceType.Relative));
        }

        internal AutoCompleteTextBox<EditPageCallButtonPageBase> GetAutoCompleteTextBox()
        {
            // Each call builds a new AutoCompleteTextBox around a fresh lookup of the button
            // element. It is typed with EditPageCallButtonPageBase, and GetCallButtonPageBase
            // builds that same type for a given element.
            return new AutoCompleteTextBox<EditPageCallButtonPageBase>(WindowElement, GetEditPageCallButtonListAutoCompleteTextBox());
        }

        internal EditPageCallButtonPageBase GetCallButtonPageBase(IElement element)
        {
            return new EditPageCallButtonPageBase(WindowElement, element);
        }
    }
}
