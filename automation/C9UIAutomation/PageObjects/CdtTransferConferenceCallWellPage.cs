/*
 * Page object for the Cdt transfer or conference call well, declaring conference-or-transfer and
 * appearance-instance texts and complete-transfer and complete-conference buttons. It also
 * declares a conference mute toggle, a volume slider and a context menu. With only the conference
 * mute among the two mute interfaces, IsCallMuted reads the conference mute toggle.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects;

using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public class CdtTransferConferenceCallWellPage : CallWellContentPage, ICdtTransferConferenceCallWellPage, ICallWellContentPage, IPageBase, ICallWellContentPageBase, IPageWithButtonContextMenu, ICdtTransferConferenceCallWellPageBase, ICallWellHasConferenceOrTransferText, ICallWellHasAppearanceInstanceLabelText, ICallWellHasDurationText, ICallWellHasVolumeSlider, ICallWellHasCompleteTransferButton, ICallWellHasHoldConferenceButton, ICallWellHasResumeConferenceButton, ICallWellHasCompleteConferenceButton, ICallWellHasCallerLabelText, ICallWellHasConferenceMuteToggleButton, ICallWellHasDialToneToggleDialPadButton, ICallWellHasReleaseButton, ICallWellHasContextMenu
    {
        public CdtTransferConferenceCallWellPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        /// <summary>
        /// The appearance instance is reported under appearanceinstance, while the leg page uses
        /// appearanceinstancelabel for the same getter.
        /// </summary>
        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>()
            {
                {"label", Label },
                {"conferenceortransfer", ConferenceOrTransfer },
                {"appearanceinstance",  AppearanceInstanceLabel }
            };
        }
    }
}
