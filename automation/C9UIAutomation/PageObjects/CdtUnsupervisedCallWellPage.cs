/*
 * Page object for the unsupervised paired-appearance Cdt call well. It has far-end, extension and
 * duration texts, a leg list and an end-unsupervised-conference button. It also has hold, resume,
 * mute, record-on-demand, a volume slider and a context menu. GetData adds extension and instance
 * to the far-end pair.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects;

using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public class CdtUnsupervisedCallWellPage : CallWellContentPage, ICdtUnsupervisedCallWellPage, ICallWellContentPage, IPageBase, ICallWellContentPageBase, IPageWithButtonContextMenu, ICdtUnsupervisedCallWellPageBase, ICallWellHasState, ICallWellHasDurationText, ICallWellHasEndUnsupervisedConferenceButton, ICallWellHasLegList, ICallWellHasFarEndNameText, ICallWellHasFarEndNumberText, ICallWellHasVolumeSlider, ICallWellHasExtensionText, ICallWellHasReleaseButton, ICallWellHasDialLegListToggleButton, ICallWellHasHoldButton, ICallWellCdtResumeButton, ICallWellHasMuteToggleButton, ICallWellHasHoldConferenceButton, ICallWellHasDialTonePopupButton, ICallWellHasRecordOnDemandToggleButton, ICallWellHasContextMenu
    {
        public CdtUnsupervisedCallWellPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        /// <summary>
        /// Instance goes through the inherited getter, which yields text only when the type carries
        /// ICallWellHasInstanceText and string.Empty otherwise.
        /// </summary>
        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>()
            {
                {"label", Label },
                {"farendname",  FarEndName },
                {"farendnumber",  FarEndNumber },
                {"extension",  Extension },
                {"instance",  Instance }
            };
        }
    }
}
