/*
 * Wraps a list of call history entries in a page cache that has no underlying page.
 */
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.Pages;
using System.Collections.Generic;

namespace C9CloudHub.Elements.Page
{
    public class HistoryPageCloudHubCache : PageCloudHubCache, IHistoryPageCloudHubCache
    {
        /// <summary>
        /// With null passed to the base, Items, Name, DisplayName and Underlying stay null, IsBlank
        /// stays false and Number stays zero.
        /// </summary>
        public HistoryPageCloudHubCache(IList<ICloudHubCallHistoryEntry> entries)
            : base(null)
        {
            CallHistoryEntries = entries;
        }

        public IList<ICloudHubCallHistoryEntry> CallHistoryEntries { get; }
    }
}
