/*
 * Wraps one virtual cloud hub button: Status returns the element's ItemStatus, and
 * GetButtonElement waits for a button located by that same element.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{

    public class VirtualCloudHubButtonPageBase : PageBase
    {
        public VirtualCloudHubButtonPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element) { }

        internal string Status => Element.ItemStatus;

        internal IButtonElement GetButtonElement()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByElement(Element));
        }

    }
}
