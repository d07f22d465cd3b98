/*
 * Declares a page cache exposing a mutable list of call history entries.
 */
using C9CloudHub.Contracts.Elements.CallWells;
using System.Collections.Generic;

namespace C9CloudHub.Contracts.Elements.Pages
{
    public interface IHistoryPageCloudHubCache:
        IPageCloudHubCache
    {
        IList<ICloudHubCallHistoryEntry> CallHistoryEntries { get; }
    }
}
