/*
 * Wraps a window, found by Locator with a timeout or built from an AutomationElement already
 * found; its interfaces mark it as offering the window and transform patterns.
 */
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public class WindowElement : Element, IElementHasTransformPattern, IElementHasWindowPattern, IWindowElement
    {
        public WindowElement(Locator locator, int timeoutMilliseconds = Element.DEFAULT_TIMEOUT_MILLISECONDS)
            : base(locator, timeoutMilliseconds)
        {
        }

        public WindowElement(AutomationElement automationElement, InputMode inputMode)
            : base(automationElement, inputMode)
        {
        }
    }
}
