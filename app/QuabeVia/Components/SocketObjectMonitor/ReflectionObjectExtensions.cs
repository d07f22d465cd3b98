// Stands in for the reflection helpers of the socket object monitor, which no part holds: written
// from SocketObjectMonitorService, which shows each received socket object as a tree of its public
// properties (values, nested objects, lists) with a descriptor of the same shape.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.SocketObjectMonitor;

namespace QuabeVia.Components.SocketObjectMonitor
{
    /// <summary>
    /// The value tree and the descriptor tree come from the same property walk (Readable, IsValue,
    /// ItemType). So a property becomes a leaf, a nested object or a list in both trees alike.
    /// </summary>
    public static class ReflectionObjectExtensions
    {
        private const string TimestampName = "Timestamp";

        public static IReflectionObject Convert(this SocketObject socketObject, DateTime timestamp)
        {
            var properties = GetProperties(socketObject);
            // Inserted at index 0 to sit where the descriptor puts its leading Timestamp node. The
            // format is 24-hour with milliseconds, for example 14:05:09.042.
            properties.Insert(0, new ReflectionValueProperty(TimestampName, timestamp.ToString("HH:mm:ss.fff")));
            return new BindableReflectionObject(properties);
        }

        public static IBindableReflectionObjectDecriptor GetSocketObjectDescriptor()
        {
            var children = new[] { new BindableReflectionObjectDecriptor(TimestampName) }.Concat(GetDescriptors(typeof(SocketObject)));
            return new BindableReflectionObjectDecriptor(nameof(SocketObject), children);
        }

        /// <summary>
        /// Any Nullable&lt;T&gt; counts as a value, so int? and a nullable struct are both shown as
        /// text.
        /// </summary>
        private static bool IsValue(Type type) => type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || Nullable.GetUnderlyingType(type) != null;

        /// <summary>
        /// An array gives its element type, a generic type gives its first type argument
        /// (List&lt;Order&gt; gives Order), and anything else gives object.
        /// </summary>
        private static Type ItemType(Type type) => type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault() ?? typeof(object);

        /// <summary>
        /// Write-only properties and indexers are left out, as neither can be read with a plain
        /// GetValue.
        /// </summary>
        private static IEnumerable<PropertyInfo> Readable(Type type) => type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0);

        private static IList<IReflectionProperty> GetProperties(object value)
        {
            var properties = new List<IReflectionProperty>();
            foreach (var property in Readable(value.GetType()))
            {
                var propertyValue = property.GetValue(value);
                if (IsValue(property.PropertyType))
                {
                    // A null value still gets an entry, with null text.
                    properties.Add(new ReflectionValueProperty(property.Name, propertyValue?.ToString()));
                }
                else if (typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
                {
                    // Strings never reach this branch because IsValue is tested first. A null
                    // collection becomes an empty list.
                    var items = (propertyValue as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
                    // Value items are joined, so {1, 2, 3} becomes "1, 2, 3". Other items are each
                    // expanded from the properties of their own runtime type.
                    if (IsValue(ItemType(property.PropertyType)))
                        properties.Add(new ReflectionValueProperty(property.Name, string.Join(", ", items)));
                    else
                        properties.Add(new BindableReflectionObjectEnumerableProperty(property.Name,
                            items.Select(i => (IReflectionObject)new BindableReflectionObject(GetProperties(i))).ToList()));
                }
                else if (propertyValue != null)
                {
                    // Reached only for a non-null value, so a null nested object adds no entry.
                    properties.Add(new ReflectionReferenceProperty(property.Name, new BindableReflectionObject(GetProperties(propertyValue))));
                }
            }
            return properties;
        }

        private static IEnumerable<IBindableReflectionObjectDecriptor> GetDescriptors(Type type)
        {
            foreach (var property in Readable(type))
            {
                var propertyType = property.PropertyType;
                // A collection is described by its item type, matching GetProperties: lists of
                // values end as leaves, and lists of objects take the item type's children.
                if (!IsValue(propertyType) && typeof(IEnumerable).IsAssignableFrom(propertyType))
                    propertyType = ItemType(propertyType);

                // Produced lazily through yield, so the children of each node are only walked when
                // enumerated.
                yield return IsValue(propertyType)
                    ? new BindableReflectionObjectDecriptor(property.Name)
                    : new BindableReflectionObjectDecriptor(property.Name, GetDescriptors(propertyType));
            }
        }
    }
}
