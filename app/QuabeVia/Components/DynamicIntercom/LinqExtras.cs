using System.Collections.Generic;
using System.Linq;

namespace QuabeVia.Components.DynamicIntercom
{
    public static class LinqExtras
    {
        /// <summary>
        /// Returns true if the first collection contains all items of the second collection. 
        /// </summary>
        public static bool ContainsAllItems<T>(this IEnumerable<T> a, IEnumerable<T> b, IEqualityComparer<T> equalityComparer = null)
        {
            // Set difference: b's items that are not in a. A null comparer uses default equality,
            // and an empty b always gives true.
            return !b.Except(a, equalityComparer).Any();
        }
    }
}
