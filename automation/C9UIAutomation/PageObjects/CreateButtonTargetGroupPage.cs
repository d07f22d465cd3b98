/*
 * Target-group step of button creation, exposing only what its base type provides.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateButtonTargetGroupPage : CreateButtonTargetGroupPageBase, ICreateButtonTargetGroupPage
    {
        public CreateButtonTargetGroupPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }
}
