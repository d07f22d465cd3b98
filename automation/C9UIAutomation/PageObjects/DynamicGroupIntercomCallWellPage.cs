/*
 * Page object for the dynamic group intercom call well, with button label, button content,
 * duration and receive-call-state texts. It also has a volume slider, release, a mute toggle, an
 * intercom popup button and a context menu.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects;

using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public class DynamicGroupIntercomCallWellPage : CallWellContentPage, IDynamicGroupIntercomCallWellPage, ICallWellContentPage, IPageBase, ICallWellContentPageBase, IPageWithButtonContextMenu, IDynamicGroupIntercomCallWellPageBase, ICallWellHasButtonLabelText, ICallWellHasButtonContentText, ICallWellHasDurationText, ICallWellHasVolumeSlider, ICallWellHasReceiveCallStateText, ICallWellHasReleaseButton, ICallWellHasMuteToggleButton, ICallWellHasIntercomPopupButton, ICallWellHasContextMenu
    {
        public DynamicGroupIntercomCallWellPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        /// <summary>
        /// Reports the receive-call-state text alongside label and content, and Label comes from
        /// the button label text.
        /// </summary>
        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>()
            {
                {"label", Label },
                {"content",  Content },
                {"receivecallstate",  ReceiveCallState }
            };
        }
    }
}
