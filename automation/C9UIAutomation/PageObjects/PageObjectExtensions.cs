// Stands in for the extensions ToAutomationId (of CommunityConnectionsPageTabs) and its reverse
// CommunityConnectionsPageTabsExtensions.GetTab, IsLabelledPage, PageNumberedLabelToLabel,
// PageNumberedLabelToNumber (of a page's numbered label) and MiscellaneousExtensions' ParsePageName and ParsePageNumber,
// which the page objects call but the parts do not hold. The tab ids are the connections page's radio buttons
// (AutomationIds); a numbered label is a page's display name, "Page 3" for a page without a label and "3 Sales" for a
// labelled one (QuabeVia's Page.DisplayName).
using System;
using System.Linq;
using System.Text.RegularExpressions;
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public static class PageObjectExtensions
    {
        public static string ToAutomationId(this CommunityConnectionsPageTabs tab)
        {
            switch (tab)
            {
                case CommunityConnectionsPageTabs.GroupConnections:
                    return AutomationIds.ConnectionsGroupConnectionsRadioButton;
                case CommunityConnectionsPageTabs.IntercomConnections:
                    return AutomationIds.ConnectionsIntercomConnectionsRadioButton;
                case CommunityConnectionsPageTabs.Contacts:
                    return AutomationIds.ConnectionsContactsRadioButton;
                case CommunityConnectionsPageTabs.HootConnections:
                    return AutomationIds.ConnectionsHootConnectionsRadioButton;
                case CommunityConnectionsPageTabs.TVAudioConnections:
                    return AutomationIds.ConnectionsTVAudioConnectionsRadioButton;
                default:
                    throw new ArgumentOutOfRangeException(nameof(tab), tab, null);
            }
        }

        public static bool IsLabelledPage(this string numberedLabel)
        {
            return !Regex.IsMatch(numberedLabel, @"^Page \d+$");
        }

        public static string PageNumberedLabelToLabel(this string numberedLabel)
        {
            return numberedLabel.Substring(numberedLabel.IndexOf(' ') + 1);
        }

        public static int PageNumberedLabelToNumber(this string numberedLabel)
        {
            return int.Parse(Regex.Match(numberedLabel, @"\d+").Value);
        }
    }

    public static class MiscellaneousExtensions
    {
        public static string ParsePageName(string numberedLabel) => numberedLabel.PageNumberedLabelToLabel();

        public static int ParsePageNumber(string numberedLabel) => numberedLabel.PageNumberedLabelToNumber();
    }

    public static class CommunityConnectionsPageTabsExtensions
    {
        /// <summary>
        /// The tab whose radio button has this AutomationId; any other id throws.
        /// </summary>
        public static CommunityConnectionsPageTabs GetTab(string automationId)
        {
            return Enum.GetValues<CommunityConnectionsPageTabs>().First(tab => tab.ToAutomationId() == automationId);
        }
    }
}
