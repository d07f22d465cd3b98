/*
 * Returns a new list with one SIP instance removed, appended or prepended, or the input unchanged
 * when the item is null.
 */
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using System.Collections.Generic;
using System.Linq;

namespace C9CallTypes.Pbx.Services.CallManager
{
    public static class ExtendedSipInstanceExtension
    {
        public static IEnumerable<IExtendedSipInstance> Delete(this IEnumerable<IExtendedSipInstance> items, 
            IExtendedSipInstance item)
        {
            if (item is null)
                return items;

            // Except also drops repeats among the remaining items, so [a, a, b] minus b gives [a].
            return items.Except(item.Get()).ToList();
        }

        public static IEnumerable<IExtendedSipInstance> Append(this IEnumerable<IExtendedSipInstance> items, 
            IExtendedSipInstance item)
        {
            if (item is null)
                return items;

            // Union keeps only the first occurrence, so an item already present is not added
            // again.
            return items.Union(item.Get()).ToList();
        }

        /// <summary>
        /// Wraps the item as a one-element sequence for the set operators.
        /// </summary>
        private static IEnumerable<IExtendedSipInstance> Get(this IExtendedSipInstance item)
        {
            yield return item;
        }

        public static IEnumerable<IExtendedSipInstance> Prepend(this IEnumerable<IExtendedSipInstance> items, 
            IExtendedSipInstance item)
        {
            if (item is null)
                return items;

            return item.Get().Union(items).ToList();
        }
    }
}
