/*
 * Page object for one member row of a CDT speed-dial group broadcast; it stores the given row
 * element as Element and looks up the member's name text and its selection check box.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CdtSpeedDialGroupBroadcastPageBase : PageBase
    {
        #region "Constructors"

        internal CdtSpeedDialGroupBroadcastPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            Element = element;
        }

        #endregion

        #region "Methods"
        
        internal ITextElement GetButtonLabelText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("GroupMemberName", ReferenceType.Relative));
        }

        /// <summary>
        /// Each call locates the check box again, so a caller that re-reads it after a click gets
        /// the control as it is then.
        /// </summary>
        internal ICheckBoxElement GetSelectedCheckBox()
        {
            return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("GroupMemberSelectedCheckBox", ReferenceType.Relative));
        }

        #endregion
    }
}
