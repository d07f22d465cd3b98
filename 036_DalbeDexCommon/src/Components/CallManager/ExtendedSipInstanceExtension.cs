/*
 * Adds or removes one ExtendedSipInstance in a sequence through LINQ set operations, with Get
 * wrapping the item as a one-element sequence. Delete uses Except, while Append and Prepend use
 * Union. A null item returns the input as it is, without building a list. Otherwise the result is
 * a new list with duplicates collapsed under the type's default equality.
 */
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Pbx.Models;

namespace DalbeDex.Common.Components.CallManager
{
    public static class ExtendedSipInstanceExtension
    {
        public static IEnumerable<ExtendedSipInstance> Delete(this IEnumerable<ExtendedSipInstance> items, ExtendedSipInstance item)
        {
            if (item == null)
                return items;

            return items.Except(item.Get()).ToList();
        }

        public static IEnumerable<ExtendedSipInstance> Append(this IEnumerable<ExtendedSipInstance> items, ExtendedSipInstance item)
        {
            if (item == null)
                return items;

            return items.Union(item.Get()).ToList();
        }

        private static IEnumerable<ExtendedSipInstance> Get(this ExtendedSipInstance item)
        {
            yield return item;
        }

        public static IEnumerable<ExtendedSipInstance> Prepend(this IEnumerable<ExtendedSipInstance> items, ExtendedSipInstance item)
        {
            if (item == null)
                return items;

            return item.Get().Union(items).ToList();
        }
    }
}
