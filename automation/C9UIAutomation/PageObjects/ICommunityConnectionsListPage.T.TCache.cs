/*
 * A typed connection list. GetItemList yields live rows of type T. ScrollAndGetFullCachedItemList
 * yields TCache snapshots, and TCache has no constraint here.
 */
using C9UIAutomation.Elements;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface ICommunityConnectionsListPage<T, TCache> : ICommunityConnectionsListPage, IScrollableVertical
        where T : ICommunityConnectionsListItemPage
    {
        List<T> GetItemList();
        List<TCache> ScrollAndGetFullCachedItemList();
    }
}
