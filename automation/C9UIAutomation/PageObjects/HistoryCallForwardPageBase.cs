/*
 * Gives the call-forward view's list of per-extension rows and its divert-all toggle.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class HistoryCallForwardPageBase : PageBase
    {
        #region Child Elements

        internal IElementList<IElement> GetHistoryCallForwardItemControl()
        {
            // The list is found in two steps: the items control acts as the container, then each
            // child carrying the item automation id becomes an entry.
            var locateByItemsControl = Locate.ByAutomationId("CallHistoryForwardItemsControl", ReferenceType.Relative);
            var locateByItemsControlItem = Locate.ByAutomationId("CallHistoryForwardItemsControlItem", ReferenceType.Relative);

            return WaitCreateElementList<IElement>(locateByItemsControl, locateByItemsControlItem);
        }

        internal IToggleButtonElement GetDivertAllExtensionsToggle()
        {
            // Uses the same automation id as the divert-all finder in
            // HistoryCallForwardRowPageBase.
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("CallHistoryForwardDivertAllToggle", ReferenceType.Relative));
        }

        #endregion

        public HistoryCallForwardPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
    }
}
