/*
 * Page object for the Pbx appearance call well, which GetCallWellContentPage builds for
 * CallWellType.PbxAppearanceRequest. It declares button label and content, duration, extension and
 * instance texts. Its buttons include hold, resume, mute, hold-for-conference, hold-for-transfer
 * and a dial-tone popup, and it also has a volume slider and a context menu.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects;

using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public class PbxCallWellPage : CallWellContentPage, IPbxCallWellPage, ICallWellContentPage, IPageBase, ICallWellContentPageBase, IPageWithButtonContextMenu, IPbxCallWellPageBase, ICallWellHasState, ICallWellHasButtonLabelText, ICallWellHasButtonContentText, ICallWellHasDurationText, ICallWellHasVolumeSlider, ICallWellHasExtensionText, ICallWellHasInstanceText, ICallWellHasReleaseButton, ICallWellHasHoldButton, ICallWellHasResumeButton, ICallWellHasMuteToggleButton, ICallWellHasHoldConferenceButton, ICallWellHasTransferHoldButton, ICallWellHasDialTonePopupButton, ICallWellHasContextMenu
    {
        public PbxCallWellPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        /// <summary>
        /// Label, extension and instance are reported, while content is readable through Content
        /// but left out of the dictionary.
        /// </summary>
        public override Dictionary<string, string> GetData()
        {  
            return new Dictionary<string, string>()
            {
                {"label", Label },
                {"extension",  Extension },
                {"instance",  Instance }
            };
        }
    }
}
