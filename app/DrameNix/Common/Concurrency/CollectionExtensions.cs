/*
 * Extension helpers that empty or bulk-fill a BlockingCollection and run an action over any
 * sequence. Each helper is a plain loop with no locking of its own, so it relies on the
 * collection's own thread safety.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace DrameNix.Common.Concurrency
{
    public static class CollectionExtensions
    {
        public static void Clear<T>(this BlockingCollection<T> blockingCollection)
        {
            if (blockingCollection == null)
            {
                throw new ArgumentNullException(nameof(blockingCollection));
            }

            // Keeps taking items until Count reads zero and ignores TryTake's result. Items that
            // producers add during the loop can be removed as well.
            while (blockingCollection.Count > 0)
            {
                blockingCollection.TryTake(out _);
            }
        }

        public static void AddRange<T>(this BlockingCollection<T> blockingCollection, IEnumerable<T> range)
        {
            if (blockingCollection == null)
            {
                throw new ArgumentNullException(nameof(blockingCollection));
            }

            // Only the collection is null-checked. Each item goes through Add, which blocks while
            // a bounded collection is full.
            foreach (var item in range)
            {
                blockingCollection.Add(item);
            }
        }

        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (T item in enumeration)
            {
                action(item);
            }
        }
    }
}
