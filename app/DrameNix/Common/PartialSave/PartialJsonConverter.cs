/*
 * A write-only Json.NET converter. For the exact types it was built with, it serializes an object
 * to camelCase JSON and then removes every top-level property not in an allow-list. Reading is
 * turned off, so deserialization falls back to the default handling.
 */
namespace DrameNix.Common.PartialSave
{
    using System;
    using System.Linq;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json.Serialization;

    public class PartialJsonConverter : JsonConverter
    {
        private readonly string[] _properties;
        private readonly Type[] _types;

        public PartialJsonConverter(string[] properties, params Type[] types)
        {
            _properties = properties;
            _types = types;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A separate serializer with camelCase names is used instead of the one passed in.
            // Names are therefore compared in camelCase, and this converter is not invoked again
            // on the same value.
            var t = JToken.FromObject(value, new JsonSerializer { ContractResolver = new CamelCasePropertyNamesContractResolver() });
            if (t.Type != JTokenType.Object)
            {
                t.WriteTo(writer);
            }
            else
            {
                var o = (JObject)t;
                // When _properties is null, nothing is removed and every property is written. The
                // matches are copied into a list first so the JObject is not changed while its
                // properties are being enumerated.
                foreach (var nonWantedProperty in o.Properties()
                    .Where(p => _properties != null && _properties.All(wanted => p.Name != wanted))
                    .ToList())
                {
                    o.Remove(nonWantedProperty.Name);
                }

                o.WriteTo(writer);
            }
        }

        public override bool CanConvert(Type objectType)
        {
            // Only exact type matches qualify. A subclass of a listed type is not converted.
            return _types.Any(t => t == objectType);
        }

        public override bool CanRead
        {
            get { return false; }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
        }
    }
}
