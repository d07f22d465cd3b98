/*
 * Extends the page cache with DefinitionItems, the page's items in order with each float entry
 * replaced by the shared blank item.
 */
using C9CloudHub.Contracts.Elements.Pages;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Pagination;
using System.Collections.Generic;
using System.Linq;

namespace C9CloudHub.Elements.Page
{
    public class FavoritePageCloudHubCache : PageCloudHubCache, IFavoritePageCloudHubCache
    {
        public FavoritePageCloudHubCache(IPage page)
            : base(page)
        {
            // Float entries keep their position as BlankDialPadItem.Instance, so indices line up
            // with page.Items.
            DefinitionItems = page.Items
                .Select(x => x.IsFloat ? BlankDialPadItem.Instance : x.Item)
                .ToList();
        }

        public IList<IDialPadItem> DefinitionItems { get; }
    }
}
