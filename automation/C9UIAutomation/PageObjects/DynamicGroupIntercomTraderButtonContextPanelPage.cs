/*
 * Page object for the dynamic group intercom context panel; it adds no members, so only its
 * interfaces change which shared panel operations apply.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class DynamicGroupIntercomTraderButtonContextPanelPage : TraderButtonContextPanelPage, IDynamicGroupIntercomTraderButtonContextPanelPage
    {
        public DynamicGroupIntercomTraderButtonContextPanelPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }
}
