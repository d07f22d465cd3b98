/*
 * Drives the neighbor settings page: toggling the any-neighbor switch and the login prompt,
 * searching for neighbors, adding selected results, saving, and removing them. Most actions return
 * INeighborSettingsPage, so steps such as search, add and save can be chained in one expression.
 */
using C9UIAutomation.PageObjects.SettingsPages;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface INeighborSettingsPage
    {
        void Close();
        bool IsOpened();
        INeighborSettingsPage SetAnyNeighborEnabled(bool on);
        INeighborSettingsPage SetShowChangeNeighborSettingPromptAtLogin(bool enabled);

        /// <summary>
        /// The prompt setting is exposed both as this read-write property and as the chaining
        /// SetShowChangeNeighborSettingPromptAtLogin method.
        /// </summary>
        bool ShowChangeNeighborSettingPromptAtLoginEnabled { get; set; }
        bool GetIsAnyNeighborToggleToggledOn();
        /// <summary>
        /// Save, add and search-result checks are separate bool getters, so a test can assert a
        /// button's state before pressing it.
        /// </summary>
        bool GetIsSaveNeighborsSettingsButtonEnabled();
        INeighborSettingsPage SaveNeighborsSettings();
        bool HasNeighborSearchResult();
        bool GetIsAddNeighborButtonEnabled();
        INeighborSettingsPage AddNeighbors();
        IEnumerable<IChippedSearchSelectedSearchResultPage> GetSelectedNeighbors();
        INeighborSettingsPage Search(string text);
        /// <summary>
        /// Search results take the search text, and the first and indexed getters pick one
        /// IChippedSearchSearchResultsPage from the results for that text.
        /// </summary>
        IEnumerable<IChippedSearchSearchResultsPage> GetNeighborSearchResults(string text);
        IChippedSearchSearchResultsPage GetFirstSearchResultPage(string text);
        IChippedSearchSearchResultsPage GetSearchResultAtIndexPage(string text, int index);
        /// <summary>
        /// Existing neighbors can be fetched all at once, by index or by name.
        /// </summary>
        IEnumerable<INeighborPage> GetNeighbors();
        INeighborPage GetNeighborAtIndexPage(int index);
        INeighborPage GetNeighborPage(string name);

        INeighborSettingsPage RemoveAllNeighbors();

        IChippedSearchSelectedSearchResultPage GetSelectedNeighbor(string name);
    }
}
