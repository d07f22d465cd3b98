/*
 * Keeps test data in one string-keyed dictionary, either as single values or as named collections
 * that are each a Dictionary<string, T>. Retrieval checks the stored runtime type against the
 * requested T. A value must therefore be read back with a type it actually is, and a collection
 * only with the exact T it was created with.
 */
using System.Collections.Generic;

namespace C9Automation.Sessions
{
    public class DataStore
    {
        public Dictionary<string, object> Data { get; } = new Dictionary<string, object>();

        public void StoreData<T>(string key, T value)
        {
            Data[key] = value;
        }

        /// <summary>
        /// The first write to a collection fixes its value type: after StoreData&lt;int&gt;("c",
        /// "a", 1), a later StoreData&lt;string&gt;("c", "b", "x") finds a Dictionary&lt;string,
        /// int&gt; and throws.
        /// </summary>
        public void StoreData<T>(string collection, string key, T value)
        {
            if (!Data.ContainsKey(collection) || Data[collection] == null)
                Data[collection] = new Dictionary<string, T>();

            if (Data[collection] is Dictionary<string, T> dictionary)
            {
                dictionary[key] = value;
                return;
            }

            throw new System.Exception($"user data is of the wrong type {Data[collection]?.GetType()}");
        }

        public T RetrieveData<T>(string key)
        {
            if (!Data.TryGetValue(key, out var value))
                throw new KeyNotFoundException($"no user data for key {key}");

            // A stored null fails the is-check and ends in the exception below, even though the
            // key exists.
            if (value is T result)
                return result;

            throw new System.Exception($"user data at key {key} is null or not of type {typeof(T)}");
        }

        public T RetrieveData<T>(string collection, string key)
        {
            // A missing collection raises KeyNotFoundException from the single-key overload, and a
            // collection of another value type raises its type exception.
            if (RetrieveData<Dictionary<string, T>>(collection).TryGetValue(key, out var result))
                return result;

            throw new KeyNotFoundException($"no user data for key {key}");
        }

        public bool TryRetrieveData<T>(string key, out T result)
        {
            // Returns false, never throwing, for a missing key, a null value or a type mismatch.
            if (Data.TryGetValue(key, out var obj) && obj is T data)
            {
                result = data;
                return true;
            }
            result = default;
            return false;
        }

        public bool TryRetrieveData<T>(string collection, string key, out T result)
        {
            if (TryRetrieveData(collection, out Dictionary<string, T> dictionary) && dictionary != null && dictionary.TryGetValue(key, out var data))
            {
                result = data;
                return true;
            }
            result = default;
            return false;
        }

        /// <summary>
        /// True only when the entry is a Dictionary&lt;string, T&gt; for exactly this T and holds
        /// at least one item.
        /// </summary>
        public bool HasAnyData<T>(string collection)
        {
            if (Data.ContainsKey(collection))
            {
                var dictionary = Data[collection] as Dictionary<string, T>;
                return dictionary != null && dictionary.Count > 0;
            }
            return false;
        }
    }
}
