/*
 * Page object for the CdtAppearanceRequest call well, declaring label and extension texts, hold,
 * release, a mute toggle and the hold-for-conference and hold-for-transfer buttons. Its list has
 * no volume slider or context-menu interface, and the inherited slider and context-menu methods
 * throw when a type lacks those.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects;

using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public class CdtAppearanceRequestCallWellPage : CallWellContentPage, ICdtAppearanceRequestCallWellPage, ICallWellContentPage, IPageBase, ICallWellContentPageBase, IPageWithButtonContextMenu, ICdtAppearanceRequestCallWellPageBase, ICallWellHasDurationText, ICallWellHasLabelText, ICallWellHasNumberText, ICallWellHasExtensionText, ICallWellHasReleaseButton, ICallWellHasHoldButton, ICallWellHasMuteToggleButton, ICallWellHasHoldConferenceButton, ICallWellHasTransferHoldButton, ICallWellHasDialTonePopupButton
    {
        public CdtAppearanceRequestCallWellPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        /// <summary>
        /// Label comes from the plain label text and Extension from the extension text, both
        /// declared on this class.
        /// </summary>
        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>()
            {
                {"label", Label },
                {"extension",  Extension }
            };
        }
    }
}
