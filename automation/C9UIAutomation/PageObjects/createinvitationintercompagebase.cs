/*
 * Page object for the intercom invitation view. It locates the invitee search box, the invite and
 * remove-all buttons, the invite tree view, the no-records text and the selected invites by
 * automation id. HasC9IntercomPageLoaded gives a bool check that callers can make before using the
 * other getters.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateInvitationIntercomPageBase : PageBase
    {
        public CreateInvitationIntercomPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        internal string BusyStatus => Element.ItemStatus;

        internal ITextBoxElement GetSearchTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("InviteSearchBox"));
        }

        internal IButtonElement GetRemoveAllButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("RemoveAllInvitees"));
        }

        internal IButtonElement GetInviteButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("CreateIntercomInvite"));
        }

        internal ITreeViewElement GetTreeViewElement()
        {
            return WaitCreateElement<ITreeViewElement>(Locate.ByAutomationId("IntercomInviteList"));
        }

        internal ITextElement GetNoRecordsFoundText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CommunityPageC9CommunityNoRecordsFound"));
        }

        internal IElementList<IElement> GetSelectedInviteList()
        {
            // Takes two locators: the first names the SelectedInvites container and the second the
            // SelectedInvite items, which come back together as one element list.
            return WaitCreateElementList<IElement>(Locate.ByAutomationId("SelectedInvites"),Locate.ByAutomationId("SelectedInvite"));
        }

        internal bool HasC9IntercomPageLoaded()
        {
            // Load is judged by finding an element of class TreeView through an absolute
            // reference; the found element is discarded.
            return TryCreateElement<IButtonElement>(Locate.ByClassName("TreeView", ReferenceType.Absolute), out _);
        }
    }
}
