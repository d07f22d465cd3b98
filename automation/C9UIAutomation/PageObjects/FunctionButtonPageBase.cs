/*
 * Reads the button pad's function key: the key's status string and the text shown on it. Each is
 * looked up by automation id through WaitCreateElement on every access, with nothing stored on the
 * page object.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class FunctionButtonPageBase : PageBase
    {
        internal FunctionButtonPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        internal string FunctionButtonStateString => GetFunctionButton().ItemStatus;
        internal string FunctionButtonTextString => GetFunctionButtonTextElement().Name;

        internal IButtonElement GetFunctionButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("ButtonPadFunctionKey"));
        }

        internal ITextElement GetFunctionButtonTextElement()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ButtonPadFunctionKeyText"));
        }
    }
}
