/*
 * Page object for the Pbx conference or transfer call well; GetCallWellContentPage gives its legs
 * PbxTransferConferenceLeg1CallWellPage instead. It declares complete-conference,
 * complete-transfer and resume-conference buttons, a conference mute toggle, a dial pad, a volume
 * slider and a context menu. IsCallMuted therefore reads the conference mute.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects;

using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public class PbxTransferConferenceCallWellPage : CallWellContentPage, IPbxTransferConferenceCallWellPage, ICallWellContentPage, IPageBase, ICallWellContentPageBase, IPageWithButtonContextMenu, IPbxTransferConferenceCallWellPageBase, ICallWellHasState, ICallWellHasDurationText, ICallWellHasVolumeSlider, ICallWellHasCompleteConferenceButton, ICallWellHasCompleteTransferButton, ICallWellHasResumeConferenceButton, ICallWellHasCallerLabelText, ICallWellHasDialToneToggleDialPadButton, ICallWellHasConferenceMuteToggleButton, ICallWellHasReleaseButton, ICallWellHasContextMenu
    {
        public PbxTransferConferenceCallWellPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        /// <summary>
        /// Reports only the label, unlike the Cdt transfer page, which also adds
        /// conference-or-transfer and appearance-instance values.
        /// </summary>
        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>()
            {
                {"label", Label }
            };
        }
    }
}
