/*
 * Drives the community screen, where each section is chosen by a toggle button. Open methods press
 * a section's toggle through OpenPage and then call the matching Get method. The Get method checks
 * that the toggle is checked and wraps that section's element in a page object. Only the
 * connections and shared contacts sections wait for their state to settle; the other Get methods
 * check once and throw if the section is not shown.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CommunityPage : CommunityPageBase, ICommunityPage
    {
        public CommunityPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        /// <summary>
        /// ItemStatus must hold text that bool.Parse accepts, such as True or False; any other
        /// value throws.
        /// </summary>
        public bool IsPageReady => bool.Parse(Element.ItemStatus);

        public bool IsCreateInvitationPageOpened => GetCreateInvitationToggleButton().Checked;

        public bool IsNewInvitationsPageOpened => GetNewInvitationsToggleButton().Checked;

        public bool IsConnectionsPageOpened => GetConnectionsToggleButton().Checked;

        public bool IsSharedContactsPageOpened => GetSharedContactsToggleButton().Checked;

        /// <summary>
        /// Each option maps to a Try lookup of its toggle button, so an option counts as available
        /// when its button can be located. An option not in the switch gives false.
        /// </summary>
        public bool IsOptionAvailable(CommunityPageOptions option) {
            
            switch (option) {
                case CommunityPageOptions.Directory:
                    return TryLocateDirectoryToggleButton();
                case CommunityPageOptions.CreateInvitation:
                    return TryLocateInvitationToggleButton();
                case CommunityPageOptions.NewInvitation:
                    return TryLocateNewInvitationsToggleButton();
                case CommunityPageOptions.Connections:
                    return TryLocateConnectionsToggleButton();
                case CommunityPageOptions.SharedContacts:
                    return TryLocateSharedContactsToggleButton();
                default:
                    return false;
            }
        }
        
        public ICreateInvitationPage GetCreateInvitationPage()
        {
            if (!IsCreateInvitationPageOpened)
            {
                throw new Exception("Community create invitations page is not opened");
            }

            return new CreateInvitationPage(WindowElement, GetCreateInvitationPageElement());
        }

        public ICreateInvitationPage OpenCreateInvitationPage()
        {
            OpenPage(GetCreateInvitationToggleButton());
            return GetCreateInvitationPage();
        }

        public ICommunityNewInvitationsPage GetNewInvitationsPage()
        {
            if (!IsNewInvitationsPageOpened)
            {
                throw new Exception("Community new invitations page is not opened");
            }

            return new NewInvitationsPage(WindowElement, GetNewInvitationsPageElement());
        }

        public ICommunityNewInvitationsPage OpenNewInvitationsPage()
        {
            OpenPage(GetNewInvitationsToggleButton());
            return GetNewInvitationsPage();
        }

        public ICommunityConnectionsPage GetConnectionsPage()
        {
            // Polls every 100 ms for up to 60 seconds before throwing. The connections page object
            // also receives this CommunityPage as an argument.
            if (!Utils.IsTrueBeforeTimeOut(() => IsConnectionsPageOpened, 60000, 100))
            {                
                throw new Exception("Community connections page is not opened");                
            }

            return new CommunityConnectionsPage(WindowElement, GetConnectionsPageElement(), this);
        }

        public ICommunityConnectionsPage OpenConnectionsPage()
        {
            OpenPage(GetConnectionsToggleButton());
            return GetConnectionsPage();
        }

        public IContactsPage GetSharedContactsPage()
        {
            IElement pageElement = null;

            // The lambda writes the element it finds into pageElement on each poll, so after a
            // true result the captured element is the one returned. The null check covers a lookup
            // that reports success with no element.
            if (!Utils.IsTrueBeforeTimeOut(() => TryGetContactsPageElement(out pageElement), 15000, 200) || pageElement == null)
            {
                throw new Exception("Shared contact page is not opened");
            }

            return new ContactsPage(WindowElement, pageElement);
        }
        public IContactsPage OpenSharedContactsPage()
        {
            OpenPage(GetSharedContactsToggleButton());

            return GetSharedContactsPage();
        }

        /// <summary>
        /// Waits up to 60 seconds for the toggle to become enabled but goes on even if it never
        /// does. Clicking only when unchecked leaves an already open section as it is.
        /// </summary>
        public void OpenPage(IToggleButtonElement toggleButton)
        {
            Utils.IsTrueBeforeTimeOut(() => toggleButton.Enabled, 60000, 250); 

            if (!toggleButton.Checked)
            {
                toggleButton.Click();
            }
        }
    }
}
