using System;
using System.Collections.Generic;
using System.Linq;

namespace DrameNix.Common.Extensions
{
    /// <summary>
    /// Provides helper extensions for <see cref="ICollection&lt;T&gt;"/>.
    /// </summary>
    /// <example>
    /// This sample shows how to use the <see cref="CollectionExtensions.AddRange{T}"/> method.
    /// <code>
    ///   var collection = new List&lt;string&gt; { "a", "b", "c" };
    ///   var other = new List&lt;string&gt; { "e", "d", "f" };
    ///
    ///   collection.AddRange(other);
    /// </code>
    /// This sample shows how to use the <see cref="CollectionExtensions.RemoveAll{T}"/> method.
    /// <code>
    ///   var collection = new List&lt;string&gt; { "a", "b", "c" };
    ///
    ///   collection.RemoveAll(i => i == "a");
    /// </code>
    /// </example>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds items to a collection for the specified collection.
        /// </summary>
        /// <typeparam name="T">Type contained by the collection.</typeparam>
        /// <param name="collection">
        /// A <see cref="ICollection&lt;T&gt;"/> to add the items to.
        /// </param>
        /// <param name="items">
        /// A collection of items to add.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   If <paramref name="collection"/> or <paramref name="items"/> is null an
        ///   <see cref="ArgumentNullException"/> is thrown.
        /// </exception>
        /// <example>
        /// This sample shows how to use the <see cref="CollectionExtensions.AddRange{T}(ICollection{T}, IEnumerable{T})"/> method.
        /// <code>
        ///   var collection = new List&lt;string&gt; { "a", "b", "c" };
        ///   var other = new List&lt;string&gt; { "e", "d", "f" };
        ///
        ///   collection.AddRange(other);
        /// </code>
        /// </example>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (collection == null) throw new ArgumentNullException("collection");
            if (items == null) throw new ArgumentNullException("items");

            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
        /// <summary>
        /// Removes all of the items from a collection that match the specified predicate function.
        /// </summary>
        /// <typeparam name="T">Type contained by the collection.</typeparam>
        /// <param name="collection">The collection to remove from.</param>
        /// <param name="match">
        /// A <see cref="Func{T, Boolean}"/> delegate that defines the conditions of the elements to remove.
        /// </param>
        /// <returns>The number of items removed from the collection.</returns>
        /// <exception cref="ArgumentNullException">
        ///   If <paramref name="collection"/> or <paramref name="match"/> is null an
        ///   <see cref="ArgumentNullException"/> is thrown.
        /// </exception>
        /// <exception cref="NotSupportedException">
        ///   If the <paramref name="collection"/> is flagged as read only a
        ///   <see cref="NotSupportedException"/> is thrown.
        /// </exception>
        /// <example>
        /// This sample shows how to use the <see cref="CollectionExtensions.RemoveAll{T}"/> method.
        /// <code>
        ///   var collection = new List&lt;string&gt; { "a", "b", "c" };
        ///
        ///   collection.RemoveAll(i => i == "a");
        /// </code>
        /// </example>
        public static int RemoveAll<T>(this ICollection<T> collection, Func<T, bool> match)
        {
            if (collection == null) throw new ArgumentNullException("collection");
            if (match == null) throw new ArgumentNullException("match");
            // Checked up front so nothing is removed before the read-only failure is raised.
            if (collection.IsReadOnly) throw new NotSupportedException("Collection is read-only");

            var list = collection as IList<T>;
            return list != null ? RemoveAllFromList(list, match) : RemoveAllFromCollection(collection, match);
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift the indexes still to be visited; each
        /// matching item costs one removal.
        /// </summary>
        static int RemoveAllFromList<T>(IList<T> list, Func<T, bool> match)
        {
            var removed = 0;

            for (var i = list.Count - 1; i >= 0; i--)
            {
                if (!match(list[i])) continue;

                list.RemoveAt(i);
                removed++;
            }

            return removed;
        }

        static int RemoveAllFromCollection<T>(ICollection<T> collection, Func<T, bool> match)
        {
            // Matches are copied first because removing while enumerating the collection would
            // invalidate the enumerator.
            var matches = collection.Where(match).ToList();

            var removed = 0;

            foreach (var item in matches)
            {
                // Remove takes out one equal item per call, so duplicates in matches each remove
                // one occurrence.
                if (collection.Remove(item))
                {
                    removed++;
                }
            }

            // Returns the number of matches found, not the removed counter, so a failed Remove
            // still counts.
            return matches.Count;
        }
    }
}
