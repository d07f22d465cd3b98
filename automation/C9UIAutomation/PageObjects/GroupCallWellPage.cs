/*
 * Page object for the call group well, with state, button label and content texts, a release
 * button and the composite call well marker. Its list has no slider or mute interface, and the
 * slider methods and IsCallMuted throw when the type lacks those.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects;

using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public class GroupCallWellPage : CallWellContentPage, IGroupCallWellPage, ICallWellContentPage, IPageBase, ICallWellContentPageBase, IPageWithButtonContextMenu, IGroupCallWellPageBase, ICallWellHasState, ICallWellHasButtonLabelText, ICallWellHasButtonContentText, ICallWellHasReleaseButton, ICompositeCallWell
    {
        public GroupCallWellPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        /// <summary>
        /// Only label and content are reported, both read from the button texts.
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
