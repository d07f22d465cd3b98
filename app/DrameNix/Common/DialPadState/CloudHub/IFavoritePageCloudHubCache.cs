/*
 * A page cache that also lists the favorite page's definition items.
 */
namespace DrameNix.Common.DialPadState.CloudHub {
    using System.Collections.Generic;

    public interface IFavoritePageCloudHubCache : IPageCloudHubCache {
        IList<IDialPadItem> DefinitionItems { get; }
    }
}
