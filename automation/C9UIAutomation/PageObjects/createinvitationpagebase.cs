/*
 * Page object for the top level of invitation creation, which holds a community tab and an
 * intercom tab. The Get members return either a tab button or the content element of a sub-page.
 * Those content elements match the constructors of CreateInvitationCommunityPageBase and
 * CreateInvitationIntercomPageBase. The TryLocate and Is members return bools from
 * TryCreateElement, so a caller can check which tabs and scope buttons are present.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateInvitationPageBase : PageBase
    {
        public CreateInvitationPageBase(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        internal string BusyStatus => Element.ItemStatus;

        /// <summary>
        /// Returns the page element's ItemType string as it is; no comparison is made here.
        /// </summary>
        internal string IsCommunity => Element.ItemType;

        internal IElement GetCreateCommunityInvitationElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("CreateInvitationCommunityPage"));
        }

        internal IElement GetCreateIntercomInvitationElement()
        {
            return WaitCreateElement<IElement>(Locate.ByAutomationId("CreateInvitationIntercomPage"));
        }

        internal IButtonElement GetC9CommunityButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("StandardInvite"));
        }

        internal IButtonElement GetC9IntercomButton()
        {
            return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("IntercomInvite"));
        }

        internal bool IsMyFirmLoaded()
        {
            // Unlike TryLocateMyFirmButton, this uses an absolute reference and accepts any
            // element type with the My Firm id.
            return TryCreateElement<IElement>(Locate.ByAutomationId("My Firm", ReferenceType.Absolute), out _);
        }

        internal bool TryLocateC9CommunityTab()
        {
            return TryCreateElement<IElement>(Locate.ByAutomationId("StandardInvite"), out _);
        }

        internal bool TryLocateMyFirmButton()
        {
            return TryCreateElement<IRadioButtonElement>(Locate.ByAutomationId("My Firm"), out _);
        }

        internal bool TryLocateFinancialCommunityButton()
        {
            // These automation ids contain spaces and must match the radio button ids exactly.
            return TryCreateElement<IRadioButtonElement>(Locate.ByAutomationId("Financial Community"), out _);
        }
        internal bool TryLocateC9IntercomTab()
        {
            return TryCreateElement<IElement>(Locate.ByAutomationId("IntercomInvite"), out _);
        }
    }
}
