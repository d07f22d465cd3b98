/*
 * Base for a trader button page. It finds the button's context panel with an Absolute automation
 * id lookup, unlike the Relative lookups used for controls inside a panel.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class TraderButtonContextButtonPageBase : PageBase
    {
        public TraderButtonContextButtonPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        internal bool TryGetContextPanelElement(out IElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("TraderButtonContextMenu", ReferenceType.Absolute), out element);
        }
    }
}
