/*
 * Top level of the create-invitation screen. It reports busy state, whether the community tab is
 * active, and which tabs or community radio buttons exist. It also opens the community or intercom
 * tab as child page objects. The Open methods wait up to 60 s for the page to stop being busy,
 * click the tab's button, then wrap the tab's element. The Get methods wrap the element without
 * waiting or clicking.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateInvitationPage : CreateInvitationPageBase, ICreateInvitationPage
    {
        public CreateInvitationPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public bool IsBusy()
        {
            bool isBusy;

            // A missing or non-boolean BusyStatus counts as idle, so WaitForPageToLoad returns at
            // once in that case.
            return bool.TryParse(BusyStatus, out isBusy) && isBusy;
        }

        public bool IsCommunityTab 
        {
            get
            {
                bool isCommunity;

                // Only a value that parses to true marks the community tab; anything else reads as
                // false.
                return bool.TryParse(IsCommunity, out isCommunity) && isCommunity;
            }
        }

        public ICreateCommunityInvitationPage OpenC9Community()
        {
            WaitForPageToLoad();
            GetC9CommunityButton().Click();
            // The tab element is looked up only after the click.
            return GetC9Community();
        }

        public ICreateCommunityInvitationPage GetC9Community()
        {
            return new CreateCommunityInvitationPage(WindowElement, GetCreateCommunityInvitationElement());
        }

        public ICreateIntercomInvitationPage OpenC9Intercom()
        {
            WaitForPageToLoad();
            GetC9IntercomButton().Click();
            return GetC9Intercom();
        }

        public bool IsTabAvailable(CreateInviteTabs tab)
        {
            switch (tab)
            {
                case CreateInviteTabs.Community:
                    return TryLocateC9CommunityTab();
                case CreateInviteTabs.Intercom:
                    return TryLocateC9IntercomTab();
                default:
                    // Any other tab value reports unavailable rather than throwing.
                    return false;
            }
        }

        public bool IsRadioButtonAvailable(CreateInviteCommunityRadioButtons button)
        {
            switch (button)
            {
                case CreateInviteCommunityRadioButtons.MyFirm:
                    return TryLocateMyFirmButton();
                case CreateInviteCommunityRadioButtons.FinancialCommunity:
                    return TryLocateFinancialCommunityButton();
                default:
                    // An unknown radio button likewise reports false.
                    return false;
            }
        }

        /// <summary>
        /// Each visibility property repeats its TryLocate call on every read, so the value is never
        /// cached.
        /// </summary>
        public bool IsC9CommunityVisible => TryLocateC9CommunityTab();

        public bool IsMyFirmVisible => TryLocateMyFirmButton();

        public bool IsFinancialCommunityVisible => TryLocateFinancialCommunityButton();

        public bool IsC9IntercomVisible => TryLocateC9IntercomTab();

        public ICreateIntercomInvitationPage GetC9Intercom()
        {
            return new CreateIntercomInvitationPage(WindowElement, GetCreateIntercomInvitationElement());
        }

        private void WaitForPageToLoad()
        {
            // Fails after 60 s if IsBusy still reports true.
            if (!DrameNix.Common.Automation.Utils.IsFalseBeforeTimeOut(IsBusy, 60000))
                throw new Exception("Search results page stuck in progress");
        }
    }
}
