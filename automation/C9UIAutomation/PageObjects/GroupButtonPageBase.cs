/*
 * Page object for one group member row; it stores the given row element as Element and exposes the
 * member's name text and remove button, each found by a Relative automation id.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class GroupButtonPageBase : PageBase
    {
        #region "Constructors"

        internal GroupButtonPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            Element = element;
        }

        #endregion

        #region "Methods"
        
        internal ITextElement GetNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("GroupMemberName", ReferenceType.Relative));
        }

        /// <summary>
        /// Each call looks the button up again; the returned element is not stored on this page.
        /// </summary>
        internal IButtonElement GetRemoveButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("GroupMemberRemoveButton", ReferenceType.Relative));
        }

        #endregion
    }
}
