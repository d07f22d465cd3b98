/*
 * Reads one row of the history search grid, held as the page element. The four column getters find
 * cells relative to that row. A caller then passes a column to GetTextElement or GetButtonElement
 * along with the automation id of the text or button inside it.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class HistorySearchRowPageBase : PageBase
    {
        #region Grid Row Cell Elements

        internal IElement GetColumnOne()
        {
            // Column ids are fixed, and each column lookup is scoped to this row's Element rather
            // than to the whole grid.
            return WaitCreateElement<IElement>(Locate.ByAutomationId("CallHistoryEntryColumnOne", ReferenceType.Relative, Element));
        }

        internal IElement GetColumnTwo()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("CallHistoryEntryColumnTwo", ReferenceType.Relative, Element));
        }
        internal IElement GetColumnThree()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("CallHistoryEntryColumnThree", ReferenceType.Relative, Element));
        }

        internal IElement GetColumnFour()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("CallHistoryEntryColumnFour", ReferenceType.Relative, Element));
        }

        /// <summary>
        /// Transforms any Cell automation ID to a ITextElement 
        /// </summary>
        internal ITextElement GetTextElement(string automationId, IElement column)
        {
            // The id is searched only under the given column, so it must belong to that column and
            // not just to somewhere in the row.
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId(automationId, ReferenceType.Relative, column));
        }

        /// <summary>
        /// Transforms any Cell automation ID to a IButtonElement 
        /// </summary>
        internal IButtonElement GetButtonElement(string automationId, IElement column)
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId(automationId, ReferenceType.Relative, column));
        }

        #endregion



        public HistorySearchRowPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
    }
}
