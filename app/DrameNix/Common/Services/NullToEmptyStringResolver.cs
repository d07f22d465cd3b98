// Stands in for NullToEmptyStringResolver, which no part holds: the contract resolver that the groups settings and the
// contact editor give their save blob, so that a string property that is null serialises as an empty string.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace DrameNix.Common.Services
{
    public class NullToEmptyStringResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var properties = base.CreateProperties(type, memberSerialization);
            foreach (var property in properties.Where(p => p.PropertyType == typeof(string)))
                property.ValueProvider = new NullToEmptyValueProvider(property.ValueProvider);
            return properties;
        }

        private class NullToEmptyValueProvider : IValueProvider
        {
            private readonly IValueProvider _inner;

            public NullToEmptyValueProvider(IValueProvider inner)
            {
                _inner = inner;
            }

            public object GetValue(object target) => _inner.GetValue(target) ?? string.Empty;

            public void SetValue(object target, object value) => _inner.SetValue(target, value);
        }
    }
}
