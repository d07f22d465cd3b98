namespace DrameNix.Common.DialPadState.CloudHub {
    using System.Collections.Generic;

    /// <summary>
    /// A page cache that also lists the call history entries shown on the page.
    /// </summary>
    public interface IHistoryPageCloudHubCache : IPageCloudHubCache {
        IList<CloudHubCallHistoryEntry> CallHistoryEntries { get; }
    }
}
