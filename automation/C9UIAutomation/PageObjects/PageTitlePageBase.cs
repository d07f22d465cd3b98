/*
 * Locates the controls of a page title by automation id: the displayed title text, the edit
 * button, the title editor box, the save button and the delete-page button.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class PageTitlePageBase : PageBase
    {
        public PageTitlePageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            // Assigned after the base constructor, which receives only the window.
            Element = element;
        }

        internal ITextElement GetTitleText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("DisplayNameTextBlock"));
        }

        internal IButtonElement GetEditTitleButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("EditTitleButton"));
        }

        internal ITextBoxElement GetTitleTextBox()
        {
            // None of these getters keeps a field; each calls WaitCreateElement again, so every
            // call does a fresh lookup.
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("PageTitleEditor"));
        }

        internal IButtonElement GetSaveTitleButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("SaveTitleButton"));
        }

        internal IButtonElement GetDeletePageButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("DeletePageBtn"));
        }
    }
}
