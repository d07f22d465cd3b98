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
    }
}
