/*
 * The connections screen, made up of tabs, a search box and four kinds of connection: group,
 * intercom, hoot and TV/audio. Each kind offers the same three lookups: find all matches for a
 * search term, find one match by index, and get the details list for one match by index. The tab
 * and search methods return the page, so calls chain. AddConnection and RemoveConnection take the
 * tab and the search term directly, so they find the row themselves. Each tab also has a typed
 * list-page getter.
 */
using System.Collections.Generic;
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public interface ICommunityConnectionsPage
    {
        bool IsBusy();
        void Close();

        // Tabs
        ICommunityConnectionsPage SelectConnectionsTab(CommunityConnectionsPageTabs tab);
        CommunityConnectionsPageTabs GetSelectedConnectionTab();

        // Search
        ICommunityConnectionsPage SearchConnections(string searchTerm);
        ICommunityConnectionsPage ClearSearch();

        // Group
        IList<CommunityGroupConnectionsListItemPage> FindGroupConnections(string searchTerm);
        /// <summary>
        /// index defaults to 0, which picks the first match for the search term. The same default
        /// applies to every Find...Connection and Find...ConnectionDetails method here.
        /// </summary>
        CommunityGroupConnectionsListItemPage FindGroupConnection(string searchTerm, int index = 0);
        ICommunityConnectionsListPageWithDetails FindGroupConnectionDetails(string searchTerm, int index = 0);

        // Intercom
        IList<CommunityIntercomConnectionsListItemPage> FindIntercomConnections(string searchTerm);
        CommunityIntercomConnectionsListItemPage FindIntercomConnection(string searchTerm, int index = 0);
        ICommunityConnectionsListPageWithDetails FindIntercomConnectionDetails(string searchTerm, int index = 0);

        // Hoot & Holler
        IList<CommunityHootConnectionsListItemPage> FindHootConnections(string searchTerm);
        CommunityHootConnectionsListItemPage FindHootConnection(string searchTerm, int index = 0);
        ICommunityConnectionsListPageWithDetails FindHootConnectionDetails(string searchTerm, int index = 0);

        // TV/Audio
        List<CommunityTVAudioConnectionsListItemPage> FindTvAudioConnections(string searchTerm);
        CommunityTVAudioConnectionsListItemPage FindTvAudioConnection(string searchTerm, int index = 0);
        ICommunityConnectionsListPageWithDetails FindTvAudioConnectionDetails(string searchTerm, int index = 0);

        // Add/Remove Button
        void AddConnection(CommunityConnectionsPageTabs tab, string searchTerm, string page, int index = 0, bool cancel = false);
        void RemoveConnection(CommunityConnectionsPageTabs tab, string searchTerm, int index = 0);

        /// <summary>
        /// Returns the list for the current tab through the untyped list interface. The four
        /// getters below return the concrete list type for one tab each.
        /// </summary>
        ICommunityConnectionsListPage GetCurrentCommunityConnectionsListPage();
        CommunityGroupConnectionsListPage GetCommunityGroupConnectionsListPage();
        CommunityIntercomConnectionsListPage GetCommunityIntercomConnectionsListPage();
        CommunityHootConnectionsListPage GetCommunityHootConnectionsListPage();
        CommunityTVAudioConnectionsListPage GetCommunityTvAudioConnectionsListPage();
        /// <summary>
        /// Lets callers check whether a tab is offered before selecting it or adding through it.
        /// </summary>
        bool IsTabAvailable(CommunityConnectionsPageTabs tab);
    }
}
