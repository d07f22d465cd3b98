/*
 * Page object for the CdtBoxOn call well, with button label and content texts, a volume slider, a
 * release button, a context menu and the composite call well marker. Its list has no mute
 * interface, and IsCallMuted throws when neither mute interface is present.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects;

using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public class CdtBoxOnCallWellPage : CallWellContentPage, ICdtBoxOnCallWellPage, ICallWellContentPage, IPageBase, ICallWellContentPageBase, IPageWithButtonContextMenu, ICdtBoxOnCallWellPageBase, ICallWellHasState, ICallWellHasButtonLabelText, ICallWellHasButtonContentText, ICallWellHasVolumeSlider, ICallWellHasReleaseButton, ICompositeCallWell, ICallWellHasContextMenu
    {
        public CdtBoxOnCallWellPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        /// <summary>
        /// Label is read from the button label text, since that is the label interface declared
        /// here.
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
