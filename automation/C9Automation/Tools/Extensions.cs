// Stands in for the extension methods of C9Automation.Tools, which the parts call but do not hold: written from their callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Google.Protobuf;

namespace C9Automation.Tools
{
    public static class Extensions
    {
        /// <summary>
        /// "?key=value&amp;..." with each part URL-encoded; an empty list gives "".
        /// </summary>
        public static string ToQueryString(this IEnumerable<KeyValuePair<string, string>> parameters)
        {
            var parts = parameters.Select(p => $"{WebUtility.UrlEncode(p.Key)}={WebUtility.UrlEncode(p.Value)}").ToList();
            return parts.Count == 0 ? "" : "?" + string.Join("&", parts);
        }

        public static string ToCommaSeparatedList<T>(this IEnumerable<T> values) => string.Join(",", values);

        /// <summary>
        /// One query parameter holding all the values, comma separated.
        /// </summary>
        public static KeyValuePair<string, string> ToQueryParam<T>(this IEnumerable<T> values, string name) => new KeyValuePair<string, string>(name, values.ToCommaSeparatedList());

        public static string Duplicate(this string value) => new string(value.ToCharArray());

        public static DateTime Duplicate(this DateTime value) => value;

        /// <summary>
        /// A new list; items that can duplicate themselves are duplicated, the others are copied.
        /// </summary>
        public static List<T> Duplicate<T>(this List<T> list) => list.Select(item => item is IDuplicatable<T> duplicatable ? duplicatable.Duplicate() : item).ToList();

        /// <summary>
        /// The message's protobuf bytes as a request body.
        /// </summary>
        public static HttpContent ToByteContent<T>(this T message) where T : IMessage<T> => new ByteArrayContent(message.ToByteArray());

        /// <summary>
        /// Reads one protobuf message of type T; an empty stream gives an empty message.
        /// </summary>
        public static T DeSerialize<T>(this Stream stream) where T : IMessage<T>, new()
        {
            var message = new T();
            message.MergeFrom(stream);
            return message;
        }

        /// <summary>
        /// The value of the key; a missing key throws with the message.
        /// </summary>
        public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, string message)
        {
            return dictionary.TryGetValue(key, out var value) ? value : throw new Exception(message);
        }

        /// <summary>
        /// The key of the first entry that holds this very object (a reference match).
        /// </summary>
        public static bool TryGetKey<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TValue value, out TKey key)
        {
            foreach (var entry in dictionary.Where(entry => ReferenceEquals(entry.Value, value)))
            {
                key = entry.Key;
                return true;
            }

            key = default;
            return false;
        }

        public static TKey GetKey<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TValue value, string message)
        {
            return dictionary.TryGetKey(value, out var key) ? key : throw new Exception(message);
        }

        /// <summary>
        /// The GUID's 32 hex digits written as the letters a to p, for names that take no digits.
        /// </summary>
        public static string ToLetterString(this Guid guid) => new string(guid.ToString("N").Select(c => (char)('a' + Convert.ToInt32(c.ToString(), 16))).ToArray());
    }
}
