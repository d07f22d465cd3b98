/*
 * A scrollable page picker for invitations. It has six scroll moves, selects a page by name, and
 * lists pages as IPageSelectPanel values. listOnlyEnabled defaults to false, so the plain call
 * does not ask for enabled pages only.
 */
using C9UIAutomation.Elements;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface ICreateAnInvitationPagePageSelectListPage
    {
        void ScrollUp();
        void ScrollPageUp();
        void ScrollDown();
        void ScrollPageDown();
        void ScrollToTop();
        void ScrollToBottom();
        void SelectPage(string pageName);
        List<IPageSelectPanel> GetPageList(bool listOnlyEnabled = false);
    }
}
