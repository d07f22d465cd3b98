using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Represents the page object to control a line of a multi line message.
    /// </summary>
    public class MultiLineMessageLinePageBase : PageBase
    {
        /// <summary>
        /// Wraps an element found elsewhere without any wait, so the line must already exist;
        /// lookups are scoped to that line.
        /// </summary>
        internal MultiLineMessageLinePageBase(IWindowElement windowElement, IElement element)
            : base(windowElement)
        {
            Element = element;
        }

        /// <summary>
        /// Each line has its own bold and normal parts; lookups under a different line element
        /// return that line's texts.
        /// </summary>
        internal ITextElement GetBoldMessageText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("MessageMultiLineTextBold"));
        }

        internal ITextElement GetNormalMessageText()
        {
            return this.WaitCreateElement<ITextElement>(Locate.ByAutomationId("MessageMultiLineTextNormal"));
        }
    }
}
