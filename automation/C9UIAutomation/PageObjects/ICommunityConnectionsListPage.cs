/*
 * The untyped base for connection lists. It scrolls vertically and returns rows through the
 * non-generic item interface.
 */
using System.Collections.Generic;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public interface ICommunityConnectionsListPage : IScrollableVertical
    {
        List<ICommunityConnectionsListItemPage> GetCommonItemList();
    }
}
