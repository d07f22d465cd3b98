/*
 * Page object for the non-multicast hoot-and-holler call well, built for
 * CallWellType.HootAndHollerNonMulticast. Apart from its own page interfaces, it lists the same
 * capabilities as the CdtBoxOn page: state, button label and content, volume slider, release,
 * composite marker and context menu.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects;

using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public class NonMultiCastHootCallWellPage : CallWellContentPage, INonMultiCastHootCallWellPage, ICallWellContentPage, IPageBase, ICallWellContentPageBase, IPageWithButtonContextMenu, INonMultiCastHootCallWellPageBase, ICallWellHasState, ICallWellHasButtonLabelText, ICallWellHasButtonContentText, ICallWellHasVolumeSlider, ICallWellHasReleaseButton, ICompositeCallWell, ICallWellHasContextMenu
    {
        public NonMultiCastHootCallWellPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        /// <summary>
        /// Reports label and content, both read from the button texts.
        /// </summary>
        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>()
            {
                {"label", Label },
                {"content",  Content }
            };
        }
    }
}
