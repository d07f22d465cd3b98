/*
 * Page object for a community view: getters return toggle buttons and sub-page elements, and
 * TryLocate methods report whether the same buttons are present without handing them back. Get
 * methods go through WaitCreateElement, while TryLocate and TryGet methods go through
 * TryCreateElement and return a bool, which suits checks on buttons that may be absent. Each
 * toggle button automation ID is shared between its Get and TryLocate method, so changing an ID
 * means changing both. The state of the page itself is read as text through MenuEnabled.
 */
using System.Diagnostics.CodeAnalysis;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CommunityPageBase : PageBase
    {
        #region Constructors
        public CommunityPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Exposes the raw ItemStatus string of the page element; no conversion to a bool happens
        /// here.
        /// </summary>
        internal string MenuEnabled => Element.ItemStatus;
        #endregion

        #region Fields and Methods
        internal IToggleButtonElement GetCreateInvitationToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("CommunityCreateInviteBtn"));
        }

        internal IToggleButtonElement GetNewInvitationsToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("CommunityNewInvitesBtn"));
        }

        internal IToggleButtonElement GetConnectionsToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("CommunityMyConnectionBtn"));
        }

        internal IToggleButtonElement GetSharedContactsToggleButton()
        {
            return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("CommunityPageContactBtn"));
        }

        /// <summary>
        /// No Get method pairs with this directory button ID; the located element is discarded, so
        /// only presence is reported.
        /// </summary>
        internal bool TryLocateDirectoryToggleButton()
        {
            return TryCreateElement(Locate.ByAutomationId("CommunityEnhancedDirectoryBtn"), out IToggleButtonElement _);
        }

        internal bool TryLocateInvitationToggleButton()
        {
            return TryCreateElement(Locate.ByAutomationId("CommunityCreateInviteBtn"), out IToggleButtonElement _);
        }

        internal bool TryLocateNewInvitationsToggleButton()
        {
            return TryCreateElement(Locate.ByAutomationId("CommunityNewInvitesBtn"), out IToggleButtonElement _);
        }

        internal bool TryLocateConnectionsToggleButton()
        {
            return TryCreateElement(Locate.ByAutomationId("CommunityMyConnectionBtn"), out IToggleButtonElement _);
        }

        internal bool TryLocateSharedContactsToggleButton()
        {
            return TryCreateElement(Locate.ByAutomationId("CommunityPageContactBtn"), out IToggleButtonElement _);
        }

        internal IElement GetCreateInvitationPageElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("CreateInvite"));
        }

        internal IElement GetNewInvitationsPageElement()
        {
            // Unlike its siblings, this page element is found by class name rather than by
            // automation ID.
            return WaitCreateElement<IElement>(Locate.ByClassName("AcceptInvitation"));
        }

        internal IElement GetConnectionsPageElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("ConnectionsPage"));
        }

        /// <summary>
        /// Uses the default reference type, whereas ContactsPageBase looks up the same ContactsPage
        /// ID with ReferenceType.Absolute.
        /// </summary>
        internal bool TryGetContactsPageElement(out IElement element)
        {
            return TryCreateElement(Locate.ByAutomationId("ContactsPage"), out element);
        }
        #endregion
    }
}
