/*
 * Page object for a CDT line appearance button-user entry; it stores the given element as Element
 * and looks up its name text by a Relative automation id.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CdtLineAppearanceButtonUserPageBase : PageBase
    {
        #region "Constructors"

        internal CdtLineAppearanceButtonUserPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            Element = element;
        }

        #endregion

        #region "Methods"

        internal ITextElement GetNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ButtonUserName", ReferenceType.Relative));
        }

        #endregion
    }
}
