/*
 * Locates its root by the IntercomInviteView class. Any exception from that lookup is swallowed
 * and Element is set to null, so callers must check it.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreatePeerToGroupIntercomPageBase : PageBase
    {
        protected internal CreatePeerToGroupIntercomPageBase(IWindowElement windowElement) : base(windowElement)
        {
            try
            {
                Element = WaitCreateElement<IElement>(Locate.ByClassName("IntercomInviteView"));
            }
            catch
            {
                Element = null;
            }
        }
    }
}
