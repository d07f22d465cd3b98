/*
 * Adds call history entries to a page cache; the list is get-only and edited in place.
 */
namespace DrameNix.Common.DialPadState.CloudHub {
    using System.Collections.Generic;
    using CloudHubCallHistoryEntry = C9CloudHub.Elements.CloudHubCallHistoryEntry;

    public interface IHistoryPageCloudHubCache : IPageCloudHubCache {
        IList<CloudHubCallHistoryEntry> CallHistoryEntries { get; }
    }
}
