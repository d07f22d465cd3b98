/*
 * Page object for the CdtConnection call well, the layout with the longest capability list here.
 * It declares far-end and underlying-connection texts and a leg list with leg mute. It also
 * declares a volume slider, hold, resume, mute, record-on-demand and a context menu. GetData
 * reports two parallel sets of name, number and instance values.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects;

using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public class CdtCallWellPage : CallWellContentPage, ICdtCallWellPage, ICallWellContentPage, IPageBase, ICallWellContentPageBase, IPageWithButtonContextMenu, ICdtCallWellPageBase, ICallWellHasState, ICallWellHasDurationText, ICallWellHasUnderlyingConnectionFarEndNameText, ICallWellHasUnderlyingConnectionFarEndNumberText, ICallWellHasUnderlyingConnectionAppearanceInstanceLabelText, ICallWellHasMuteLegToggleButton, ICallWellHasLegList, ICallWellHasFarEndNameText, ICallWellHasFarEndNumberText, ICallWellHasVolumeSlider, ICallWellHasExtensionText, ICallWellHasReleaseButton, ICallWellHasConferenceType, ICallWellHasContextMenu, ICallWellHasHoldButton, ICallWellHasResumeButton, ICallWellHasMuteToggleButton, ICallWellHasTransferHoldButton, ICallWellHasDialToneToggleDialPadButton, ICallWellHasRecordOnDemandToggleButton, ICallWellHasDialLegListToggleButton, ICallWellHasResumeConferenceButton, ICallWellHasHoldConferenceButton, ICallWellHasDialTonePopupButton
    {
        public CdtCallWellPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        /// <summary>
        /// The leg-prefixed keys come from the underlying-connection getters and the farend keys
        /// from the far-end getters. Each getter reads its own child element, so the two sets can
        /// hold different values.
        /// </summary>
        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>()
            {
                {"label", Label },
                {"legfarendname", UnderlyingConnectionFarEndName },
                {"legfarendnumber", UnderlyingConnectionFarEndNumber },
                {"legappearanceinstance", UnderlyingConnectionAppearanceInstanceLabel },
                {"farendname", FarEndName },
                {"farendnumber",  FarEndNumber}
            };
        }
    }
}
