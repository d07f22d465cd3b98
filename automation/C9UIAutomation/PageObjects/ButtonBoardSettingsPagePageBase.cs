/*
 * Wraps one page entry of the button board, whose element the caller supplies, and reads its page
 * number text with CreateElement rather than the waiting lookup.
 */
#region Using Directives

using C9UIAutomation.Elements;

#endregion

namespace C9UIAutomation.PageObjects
{
    public class ButtonBoardSettingsPagePageBase : PageBase
    {
        public ButtonBoardSettingsPagePageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }


        internal ITextElement GetNumberText()
        {
            return CreateElement<ITextElement>(Locate.ByAutomationId("ButtonBoardSettingsPageNumberText"));
        }
    }
}
