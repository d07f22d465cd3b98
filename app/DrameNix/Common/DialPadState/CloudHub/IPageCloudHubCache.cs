/*
 * Cached view of one page for the CloudHub: its items, blank flag, names, page number, and the
 * underlying IPage it is drawn from.
 */
namespace DrameNix.Common.DialPadState.CloudHub {
    using DrameNix.Common.Components.Pagination;
    using DrameNix.Contracts.Pagination;
    using System.Collections.Generic;

    public interface IPageCloudHubCache {
        IList<IDialPadItem> Items { get; }
        bool IsBlank { get; }
        string Name { get; }
        string DisplayName { get; }
        IPage Underlying { get; }
        int Number { get; }
    }
}
