/*
 * Newtonsoft converter that writes a long millisecond count as an hh:mm:ss string and does not
 * support reading.
 */
using Newtonsoft.Json;
using System;

namespace DrameNix.Common.Models
{
    public class MillisecondsToSecondsConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(long);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Deserializing a property that uses this converter throws.
            throw new NotSupportedException();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // For example, 3723000 ms gives 01:02:03. The hh part shows only the hours within a
            // day, so 25 hours is written as 01:00:00.
            var ms = TimeSpan.FromMilliseconds((value as IConvertible).ToInt64(null));
            writer.WriteValue(ms.ToString(@"hh\:mm\:ss"));
        }
    }
}
