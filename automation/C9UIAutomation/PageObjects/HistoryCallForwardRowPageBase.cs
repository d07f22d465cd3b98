/*
 * Finds controls inside one call-forward row. The row is passed in by the caller rather than kept
 * by the page. The text, divert toggle and combo box lookups are scoped to that row, while the
 * divert-all toggle is not.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class HistoryCallForwardRowPageBase : PageBase
    {
        #region Grid Elements

        internal ITextElement GetTextElement(string automationId, IElement row)
        {
            // The caller chooses the automation id, so any text cell in the row can be read
            // through this one method.
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId(automationId, ReferenceType.Relative, row));
        }

        internal IToggleButtonElement GetToggleButtonElement(IElement row)
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("CallHistoryForwardDivertToggle", ReferenceType.Relative, row));
        }

        internal IComboBoxElement GetComboBoxListElement(IElement row)
        {
            return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("CallHistoryForwardComboBox", ReferenceType.Relative, row));
        }

        internal IToggleButtonElement GetDivertAllExtensionsToggle()
        {
            // Not scoped to a row, so it finds the page-level toggle.
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("CallHistoryForwardDivertAllToggle", ReferenceType.Relative));
        }

        #endregion

        public HistoryCallForwardRowPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
    }
}
