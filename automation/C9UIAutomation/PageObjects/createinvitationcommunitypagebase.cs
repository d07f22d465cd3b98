/*
 * Page object for the community side of invitation creation. Each member builds a typed element
 * wrapper from an automation id or another locator. GetFirmNamePageBase hands a found element to
 * CreateInvitationFirmNamePageBase so that firm's text can be read. The Try and Is members return
 * a bool from TryCreateElement, so callers can branch on whether an element is present.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateInvitationCommunityPageBase : PageBase
    {
        public CreateInvitationCommunityPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        /// <summary>
        /// Reads ItemStatus directly from the page's own element rather than from a child lookup.
        /// </summary>
        internal string BusyStatus => Element.ItemStatus;

        internal IRadioButtonElement GetCommunityByName(string communityName)
        {
            // The community name is used as the automation id as given, so it must match the radio
            // button's id exactly, spaces included, as with "My Firm" in IsLoadingMyFirm.
            return WaitCreateElement<IRadioButtonElement>(Locate.ByAutomationId(communityName));
        }

        internal ITextBoxElement GetSearchTextBox()
        {
            return WaitCreateElement<ITextBoxElement>(Locate.ByAutomationId("CommunitySearchBox"));
        }

        internal IRadioButtonGroupElement GetSearchScopeRadioButtonGroup()
        {
            // Wraps the page's own Element as a radio button group instead of locating a child,
            // using CreateElement rather than WaitCreateElement.
            return CreateElement<IRadioButtonGroupElement>(Locate.ByElement(Element));
        }

        internal IElement GetFirmListContainerElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("CommunityPageC9CommunityFirmListContainer"));
        }

        internal IListBoxElement GetFirmList()
        {
            return WaitCreateElement<IListBoxElement>(Locate.ByAutomationId("CreateInvitationCommunityPageFirmList"));
        }

        internal CreateInvitationFirmNamePageBase GetFirmNamePageBase(IElement element)
        {
            // Builds a page object rooted at the supplied element that shares this page's window
            // element.
            return new CreateInvitationFirmNamePageBase(WindowElement, element);
        }

        internal IListBoxElement GetSearchResultList()
        {
            return WaitCreateElement<IListBoxElement>(Locate.ByAutomationId("CommunityInviteScr"));
        }

        internal bool TryGetCreateAnInvitationPageElement(out IElement pageElement)
        {
            // Uses an absolute reference; the out parameter holds the page element when the method
            // returns true, and GetCreateInvitationPageElement uses the same locator through
            // CreateElement.
            return TryCreateElement(Locate.ByAutomationId("CreateAnInvitationPage", ReferenceType.Absolute), out pageElement);
        }

        internal IElement GetCreateInvitationPageElement()
        {
            return CreateElement<IElement>(Locate.ByAutomationId("CreateAnInvitationPage", ReferenceType.Absolute));
        }

        internal bool IsLoadingMyFirm()
        {
            // True when an element with the id My Firm is found; the found element is discarded.
            return TryCreateElement<IElement>(Locate.ByAutomationId("My Firm"), out _);
        }

        internal IListBoxElement GetFirmsScrollViewer()
        {
            // Uses the same locator as GetFirmList, just as GetGroupsScrollViewer repeats the
            // locator of GetSearchResultList.
            return WaitCreateElement<IListBoxElement>(Locate.ByAutomationId("CreateInvitationCommunityPageFirmList"));
        }

        internal IListBoxElement GetGroupsScrollViewer()
        {
            return WaitCreateElement<IListBoxElement>(Locate.ByAutomationId("CommunityInviteScr"));
        }

        internal ITextElement GetFirmNameText(IListBoxItemElement item)
        {
            // Relative lookup anchored at the given list item, so each item yields its own firm
            // name text.
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("CreateInvitationCommunityPageFirmName", ReferenceType.Relative, item));
        }
    }
}
