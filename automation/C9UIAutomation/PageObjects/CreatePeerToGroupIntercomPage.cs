/*
 * Peer-to-group intercom page object whose members all come from its intercom confirmation base
 * type.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreatePeerToGroupIntercomPage : IntercomConfirmationPageBase, ICreatePeerToGroupIntercomPage
    {
        public CreatePeerToGroupIntercomPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }
}
