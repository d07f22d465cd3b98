/*
 * Page object for one group in the invitation intercom tree, rooted at the element it is given. It
 * finds the group's check box and expander and lists the user entries beneath the group element.
 * It can also wrap any such entry in a user page object that shares the same window.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateInvitationIntercomGroupPageBase : PageBase
    {
        public string Name => Element?.AutomationId;

        internal CreateInvitationIntercomGroupPageBase(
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

        public IToggleButtonElement GetExpanderButton()
        {
            var locator = Locate.ByAutomationId("Expander");
            return WaitCreateElement<IToggleButtonElement>(locator);
        }

        public IElementList<IElement> GetUsersList(string userName)
        {
            // The literal "TreeViewItem" is treated as a class name, matching every tree item
            // under the group; any other value is taken as a single automation id.
            var locator = userName == "TreeViewItem" ?
                Locate.ByClassName($"{userName}") :
                Locate.ByAutomationId($"{userName}");
            return WaitCreateElementList<IElement>(Locate.ByElement(Element), locator);
        }

        public CreateInvitationIntercomUserPageBase GetUserPage(IElement element)
        {
            return new CreateInvitationIntercomUserPageBase(WindowElement, element);
        }
    }
}
