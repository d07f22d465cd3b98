using System;
using System.Collections.Generic;

namespace DrameNix.Common.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Returns the items of a sequence whose keys have not been seen before
        /// </summary>
        /// <typeparam name="TSource">The type contained in the enumeration</typeparam>
        /// <typeparam name="TKey">The type of the key</typeparam>
        /// <param name="source">The sequence to filter</param>
        /// <param name="keySelector">Selects the key of an item</param>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // Keeps the first item for each key, lazily and in source order; later duplicates are
            // dropped.
            var seenKeys = new HashSet<TKey>();
            foreach (TSource item in source)
            {
                if (seenKeys.Add(keySelector(item)))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Remove all items in a collection from another collection
        /// </summary>
        /// <typeparam name="T">The type contained in the enumeration</typeparam>
        /// <param name="source">The collection to remove the items from</param>
        /// <param name="collection">The collections that contains the items to remove</param>
        public static void RemoveRange<T>(this IList<T> source, IEnumerable<T> collection)
        {
            // Each item removes one matching occurrence from source; items not present are
            // ignored.
            foreach (T item in collection)
            {
                source.Remove(item);
            }
        }
    }
}
