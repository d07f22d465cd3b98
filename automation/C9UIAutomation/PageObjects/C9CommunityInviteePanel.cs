/*
 * Page object for one result panel that reads its summary text, its detailed fields and its invite
 * button. Every Detailed property first checks HasDetailedDisplayed and returns an empty string
 * without reading any element, so callers expand the panel before reading them. ClickInvite waits
 * for the invite button to become enabled, presses it and returns the next page object in the
 * chain, built from the shared window element.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;


namespace C9UIAutomation.PageObjects
{
    public class C9CommunityInviteePanel : CreateInvitationSearchResultPageBase,
        IC9CommunityInviteePanel
    {
        public C9CommunityInviteePanel(IWindowElement windowElement, IElement element) : base(
            windowElement, element)
        {
        }

        public string GroupName
        {
            get { return GetGroupNameText().Text; }
        }

        public string City
        {
            get { return GetCityText().Text; }
        }

        /// <summary>
        /// Like the other Detailed properties, this returns string.Empty while HasDetailedDisplayed
        /// is false, so an empty result can mean either a collapsed panel or a blank field.
        /// </summary>
        public string DetailedFirmName
        {
            get
            {
                if (!HasDetailedDisplayed())
                {
                    return string.Empty;
                }

                return GetDetailFirmNameText().Text;
            }
        }

        public string DetailedCity
        {
            get
            {
                if (!HasDetailedDisplayed())
                {
                    return string.Empty;
                }

                return GetDetailCityText().Text;
            }
        }

        public string DetailedGroupName
        {
            get
            {
                if (!HasDetailedDisplayed())
                {
                    return string.Empty;
                }

                return GetDetailGroupNameText().Text;
            }
        }

        public string DetailedStreet
        {
            get
            {
                if (!HasDetailedDisplayed())
                {
                    return string.Empty;
                }

                return GetDetailStreetText().Text;
            }
        }


        public string DetailedState
        {
            get
            {
                if (!HasDetailedDisplayed())
                {
                    return string.Empty;
                }

                return GetDetailStateText().Text;
            }
        }

        public string DetailedZip
        {
            get
            {
                if (!HasDetailedDisplayed())
                {
                    return string.Empty;
                }

                return GetDetailZipText().Text;
            }
        }

        public string DetailedDescription
        {
            get
            {
                if (!HasDetailedDisplayed())
                {
                    return string.Empty;
                }

                return GetDetailDescriptionText().Text;
            }
        }

        public string DetailedWebsite
        {
            get
            {
                if (!HasDetailedDisplayed())
                {
                    return string.Empty;
                }

                return GetDetailWebsiteText().Text;
            }
        }

        /// <summary>
        /// Call this before reading the Detailed properties; until the detail view is displayed
        /// they return empty strings.
        /// </summary>
        public void Expand()
        {
            GetExpander().Expand();
        }

        public void Collapse()
        {
            GetExpander().Collapse();
        }

        public ICreateButtonCallTypePage ClickInvite()
        {
            var button = GetInviteButton();

            // Polls IsEnabled with a timeout of 5000 and throws if it does not become true, so a
            // disabled button is never invoked.
            if (!Utils.IsTrueBeforeTimeOut(() => button.IsEnabled, 5000))
            {
                throw new Exception("The invite button is not enabled");
            }

            GetInviteButton().Invoke();

            // The next page is resolved from the window element rather than from this panel's
            // element.
            return ChainablePageFactory<ICreateButtonCallTypePage>.GetChainablePage(WindowElement);
        }
    }
}
