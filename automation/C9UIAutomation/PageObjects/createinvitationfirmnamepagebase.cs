/*
 * Page object rooted at one firm entry; GetFirmNameText returns a text element located by the
 * TextBlock class under that entry.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateInvitationFirmNamePageBase : PageBase
    {
        public CreateInvitationFirmNamePageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public ITextElement GetFirmNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByClassName("TextBlock"));
        }
    }
}
