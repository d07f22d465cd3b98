/*
 * Locates the name text and the page text of an edit-page call button by fixed automation ids. It
 * uses CreateElement inherited from PageBase, and other page objects in the assembly read these
 * elements.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class EditPageCallButtonPageBase : PageBase
    {
        public EditPageCallButtonPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        #region Getters

        internal ITextElement GetNameText()
        {
            return CreateElement<ITextElement>(Elements.Locate.ByAutomationId("EditPageCallButtonText"));
        }

        internal ITextElement GetPageText()
        {
            return CreateElement<ITextElement>(Elements.Locate.ByAutomationId("EditPageCallButtonPageText"));
        }

        #endregion
    }
}
