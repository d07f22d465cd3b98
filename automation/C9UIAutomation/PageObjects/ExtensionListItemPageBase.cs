/*
 * Base for extension list item pages: it requires a non-null item element, throwing otherwise, and
 * reads the item's text from a TextBlock located by class name.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    internal class ExtensionListItemPageBase : PageBase
    {
        internal string Text => GetText().Text;

        internal ExtensionListItemPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            Element = element ?? throw new System.Exception("the element cannot be null");
        }

        private ITextElement GetText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByClassName("TextBlock"));
        }
    }
}
