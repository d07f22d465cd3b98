/*
 * Page object for a leg of a Cdt transfer or conference, declaring duration and
 * appearance-instance texts plus dial-pad, resume-conference and complete-conference buttons.
 * GetCallWellContentPage builds it for CdtConnectionTransferOrConferenceLeg.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects;

using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public class CdtTransferConferenceLeg1CallWellPage : CallWellContentPage, ICdtTransferConferenceLeg1CallWellPage, ICallWellContentPage, IPageBase, ICallWellContentPageBase, IPageWithButtonContextMenu, ICdtTransferConferenceLeg1CallWellPageBase, ICallWellHasDurationText, ICallWellHasAppearanceInstanceLabelText, ICallWellHasDialToneToggleDialPadButton, ICallWellHasResumeConferenceButton, ICallWellHasCompleteConferenceButton
    {
        public CdtTransferConferenceLeg1CallWellPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        /// <summary>
        /// Only the label and appearance instance are reported, and callers comparing with the
        /// parent transfer page must use this key spelling.
        /// </summary>
        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>()
            {
                {"label", Label },
                {"appearanceinstancelabel",  AppearanceInstanceLabel }
            };
        }
    }
}
