/*
 * Page object for the remove-all confirmation dialog. Its root lookup mirrors
 * CreatePeerToGroupIntercomPageBase and leaves Element null if the lookup throws.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class RemoveAllConfirmationPageBase : PageBase
    {
        protected internal RemoveAllConfirmationPageBase(IWindowElement windowElement) : base(windowElement)
        {
            try
            {
                // Uses the IntercomInviteView class, the same root locator as
                // CreatePeerToGroupIntercomPageBase.
                Element = WaitCreateElement<IElement>(Locate.ByClassName("IntercomInviteView"));
            }
            catch
            {
                Element = null;
            }
        }

        internal IButtonElement GetOkButton()
        {
            // Both dialog buttons use absolute references, unlike the root lookup.
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("MessageDialogOkButton", ReferenceType.Absolute));
        }

        internal IButtonElement GetCancelButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("MessageDialogCancelButton", ReferenceType.Absolute));
        }
    }
}
