// Stands in for the pointer ownership of the touch support, which no part holds: written from its
// callers (TouchSupportShell, TouchSupportPopup, TouchSupportScrollViewer) as a plain map of
// pointer id to owner.
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace DrameNix.Common.Wpf.TouchSupport
{
    internal static class TouchSupportPointersOwner
    {
        private static readonly ConcurrentDictionary<int, object> Owners = new();

        public static bool TryOwnPointer(int pointerId, object owner)
        {
            return Owners.TryAdd(pointerId, owner);
        }

        public static bool IsPointerOwned(int pointerId)
        {
            return Owners.ContainsKey(pointerId);
        }

        public static bool IsPointerOwnedBy(int pointerId, object owner)
        {
            return Owners.TryGetValue(pointerId, out var current) && ReferenceEquals(current, owner);
        }

        /// <summary>
        /// Gives the pointer back only when the given owner holds it; returns whether it did.
        /// </summary>
        public static bool ReleasePointer(int pointerId, object owner)
        {
            return Owners.TryRemove(new KeyValuePair<int, object>(pointerId, owner));
        }

        public static bool HasMultiplePointers()
        {
            return Owners.Count > 1;
        }
    }
}
