/*
 * Returns search results for a text.
 */
using System.Collections.Generic;

namespace DrameNix.Common.DialPadState
{
    public interface ISearch
    {
        IEnumerable<ISearchResult> Search(string searchText);
    }
}
