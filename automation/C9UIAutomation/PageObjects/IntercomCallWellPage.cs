/*
 * Page object for the single-endpoint intercom call well, with state, button label and content,
 * duration and receive-call-state texts. It also has a volume slider, release, a mute toggle and a
 * context menu. Compared with the dynamic group intercom page, it adds ICallWellHasState and has
 * no intercom popup button.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects;

using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public class IntercomCallWellPage : CallWellContentPage, IIntercomCallWellPage, ICallWellContentPage, IPageBase, ICallWellContentPageBase, IPageWithButtonContextMenu, IIntercomCallWellPageBase, ICallWellHasButtonLabelText, ICallWellHasState, ICallWellHasButtonContentText, ICallWellHasDurationText, ICallWellHasVolumeSlider, ICallWellHasReceiveCallStateText, ICallWellHasReleaseButton, ICallWellHasMuteToggleButton, ICallWellHasContextMenu
    {
        public IntercomCallWellPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        /// <summary>
        /// Same three keys as the dynamic group intercom page, so both can be checked against one
        /// expected dictionary.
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
