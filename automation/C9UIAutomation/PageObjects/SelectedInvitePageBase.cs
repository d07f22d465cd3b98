/*
 * Supplies lookups for text elements inside one selected invite element, found by automation id
 * with WaitCreateElement each time they are requested. SelectedInvitePage reads the member count
 * from the NumberOfUsers element.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class SelectedInvitePageBase : PageBase
    {
        #region CTOR
        internal SelectedInvitePageBase(IWindowElement windowElement, IElement element) : base(windowElement, element) { }
        #endregion

        #region Elements
        internal ITextElement GetNameText()
        {
            return WaitCreateElement<ITextElement>(
                Locate.ByAutomationId("IntercomInviteList")
            );
        }

        internal ITextElement GetMemberCountText()
        {
            return WaitCreateElement<ITextElement>(
                Locate.ByAutomationId("NumberOfUsers")
            );
        }
        #endregion
    }
}
