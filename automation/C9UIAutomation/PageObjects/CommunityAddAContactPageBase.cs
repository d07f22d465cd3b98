/*
 * Binds a page object to the root element it is given; the internal constructor keeps creation
 * inside this assembly.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CommunityAddAContactPageBase : PageBase
    {
        internal CommunityAddAContactPageBase(IWindowElement windowElement, IElement element)
            : base(windowElement)
        {
            this.Element = element;
        }
    }
}
