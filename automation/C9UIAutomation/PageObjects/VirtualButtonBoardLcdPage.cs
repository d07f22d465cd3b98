/*
 * Exposes the four text fields of a virtual button board LCD as strings, each reading its
 * element's current Text from the base class on every access.
 */
namespace C9UIAutomation.PageObjects
{
    using Elements;

    public class VirtualButtonBoardLcdPage : VirtualButtonBoardLcdPageBase, IVirtualButtonBoardLcdPage
    {
        public VirtualButtonBoardLcdPage(IWindowElement windowElement, IElement element) : base(windowElement, element){}

        public string Text1 => GetTextElement1().Text;

        public string Text2 => GetTextElement2().Text;

        public string Text3 => GetTextElement3().Text;

        public string Text4 => GetTextElement4().Text;
    }
}
