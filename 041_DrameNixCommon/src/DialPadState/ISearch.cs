/*
 * A search source that returns results for the given search text.
 */
using System.Collections.Generic;

namespace DrameNix.Common.DialPadState
{
    public interface ISearch
    {
        IEnumerable<ISearchResult> Search(string searchText);
    }
}
