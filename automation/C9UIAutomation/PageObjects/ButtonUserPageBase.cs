/*
 * Page object for one button-user entry: the constructor stores the given element as Element, and
 * each getter looks up a single child control by automation id with a Relative locator.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ButtonUserPageBase : PageBase
    {
        #region "Constructors"

        /// <summary>
        /// Each read runs the getter again and returns the control's current ItemStatus, so neither
        /// string is cached between reads.
        /// </summary>
        internal string IsWarningToneString => GetIsWarningToneElement().ItemStatus;
        internal string IsGlobalMuteActivatedString => GetIsGlobalMuteActivatedElement().ItemStatus;

        internal ButtonUserPageBase(IWindowElement windowElement, IElement element) : base(windowElement)
        {
            Element = element;
        }

        #endregion

        #region "Methods"

        internal ITextElement GetUserNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("ButtonUserName", ReferenceType.Relative));
        }

        internal IElement GetIsWarningToneElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ButtonUserIsWarningTone", ReferenceType.Relative));
        }

        internal IElement GetIsGlobalMuteActivatedElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ButtonUserIsGlobalMuteActivated", ReferenceType.Relative));
        }
        #endregion
    }
}
