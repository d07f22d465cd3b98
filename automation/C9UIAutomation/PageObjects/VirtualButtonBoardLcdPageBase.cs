/*
 * Locates the four text lines of one virtual button board LCD inside the element passed in.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class VirtualButtonBoardLcdPageBase : PageBase
    {
        /// <summary>
        /// The base constructor gets only the window, and Element is assigned afterwards to the
        /// given LCD element.
        /// </summary>
        internal VirtualButtonBoardLcdPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            Element = element;
        }

        /// <summary>
        /// One getter per display line, Line1Text through Line4Text.
        /// </summary>
        internal ITextElement GetTextElement1() { return WaitCreateElement<ITextElement>(Locate.ByAutomationId("Line1Text")); }
        internal ITextElement GetTextElement2() { return WaitCreateElement<ITextElement>(Locate.ByAutomationId("Line2Text")); }
        internal ITextElement GetTextElement3() { return WaitCreateElement<ITextElement>(Locate.ByAutomationId("Line3Text")); }
        internal ITextElement GetTextElement4() { return WaitCreateElement<ITextElement>(Locate.ByAutomationId("Line4Text")); }
    }
}
