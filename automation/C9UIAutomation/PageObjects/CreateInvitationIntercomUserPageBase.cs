/*
 * Page object for a single user entry in the invitation intercom tree, exposing its check box;
 * Name is the entry's automation id, or null when no element is set.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateInvitationIntercomUserPageBase : PageBase
    {
        public string Name => Element?.AutomationId;

        internal CreateInvitationIntercomUserPageBase(
                IWindowElement windowElement,
                IElement       element
        ) : base(windowElement)
        {
            this.Element = element;
        }

        public ICheckBoxElement GetCheckBox()
        {
            var locator = Locate.ByClassName("CheckBox");
            return WaitCreateElement<ICheckBoxElement>(locator);
        }
    }
}
