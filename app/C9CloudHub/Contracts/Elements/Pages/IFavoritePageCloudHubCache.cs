/*
 * Declares a page cache exposing a mutable list of defining dial-pad items.
 */
using DrameNix.Common.DialPadState;
using System.Collections.Generic;

namespace C9CloudHub.Contracts.Elements.Pages
{
    public interface IFavoritePageCloudHubCache:
        IPageCloudHubCache
    {
        IList<IDialPadItem> DefinitionItems { get; }
    }
}
