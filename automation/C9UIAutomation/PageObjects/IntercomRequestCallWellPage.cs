/*
 * Page object for a single-endpoint intercom request call well, with state, button label, button
 * content and receive-call-state texts and a release button.
 */
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects;

using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public class IntercomRequestCallWellPage : CallWellContentPage, IIntercomRequestCallWellPage, ICallWellContentPage, IPageBase, ICallWellContentPageBase, IPageWithButtonContextMenu, IIntercomRequestCallWellPageBase, ICallWellHasState, ICallWellHasButtonLabelText, ICallWellHasButtonContentText, ICallWellHasReceiveCallStateText, ICallWellHasReleaseButton
    {
        public IntercomRequestCallWellPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        /// <summary>
        /// Receive-call-state is declared as a capability but not reported here, so callers read
        /// ReceiveCallState directly when they need it.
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
