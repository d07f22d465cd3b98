/*
 * Helpers for saving user preferences in part. Activate reads a dotted path from an attribute on a
 * settings object, walks UserPrefInfo by property types along that path, and stores the object at
 * the end of it. The JSON helpers serialize with camelCase names. ToPartialJson sends the object
 * through PartialJsonConverter.
 */
namespace DrameNix.Common.PartialSave
{
    using System;
    using System.Linq;
    using System.Reflection;

    using DrameNix.Common.Attributes;
    using DrameNix.Common.Components.UserPreferences;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    public static class PartialSaveExtensions
    {
        /// <summary>
        /// For example, "general" becomes "General". Null or empty input gives an empty string.
        /// </summary>
        public static string UppercaseFirst(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }

            return char.ToUpper(s[0]) + s.Substring(1);
        }

        /// <summary>
        /// Each path segment is matched to a property whose type name, not property name, equals
        /// the segment with its first letter in upper case. For example, "general.audio" finds the
        /// property of type General on UserPrefInfo, then the property of type Audio on it, and
        /// assigns o to that property. Missing intermediate objects are created and attached along
        /// the way. The same userPrefInfo instance is returned so calls can be chained.
        /// </summary>
        public static UserPrefInfo Activate<T>(this UserPrefInfo userPrefInfo, T o)
            where T : class
        {
            var reflectionPath = o.GetReflectionPath();
            if (string.IsNullOrEmpty(reflectionPath))
            {
                // A type without the attribute cannot be placed, so the call fails before anything
                // is changed.
                throw new InvalidCastException("Cannot find UserPrefReflectionPathAttribute on Class. class=" + o.GetType().FullName);
            }

            var paths = reflectionPath.Split('.');

            // this will track the class we are currently checking the property of
            object currentClass = userPrefInfo;
            var currentType = userPrefInfo.GetType();

            // go until the 2nd to last property
            for (var i = 0; i < paths.Length - 1; ++i)
            {
                var typeName = paths[i].UppercaseFirst();

                // get the property whose type has the same name as typeName
                var property = currentType.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(p => p.PropertyType.Name == typeName);
                // If a segment has no matching property, an exception is thrown. Objects already
                // created by earlier steps stay attached to userPrefInfo.
                if (property == default(PropertyInfo))
                {
                    throw new InvalidCastException($"Cannot find {reflectionPath} on UserPrefInfo Class. class={currentType.FullName}");
                }

                // get its value if not null
                var propertyValue = property.GetValue(currentClass);

                // create the property value if null
                var createdProperty = Activator.CreateInstance(property.PropertyType);
                if (propertyValue == null)
                {
                    property.SetValue(currentClass, createdProperty);
                }

                // prepare next loop
                currentClass = propertyValue ?? createdProperty;
                currentType = property.PropertyType;
            }

            var final = paths[paths.Length - 1].UppercaseFirst();

            // get the property whose type has the same name as final
            var finalProperty = currentType.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(p => p.PropertyType.Name == final);
            if (finalProperty == default(PropertyInfo))
            {
                throw new InvalidCastException($"Cannot find {reflectionPath} on UserPrefInfo Class");
            }

            // set final value
            finalProperty.SetValue(currentClass, o);

            return userPrefInfo;
        }

        public static string GetReflectionPath<T>(this T instance)
        {
            // The attribute is looked up on the runtime type, including inherited ones. If several
            // are found, only the first is used.
            if (instance.GetType().GetCustomAttributes(typeof(UserPrefReflectionPathAttribute), true).FirstOrDefault() is UserPrefReflectionPathAttribute atts)
            {
                return atts.Path;
            }

            return null;
        }

        #region PartialOverriden

        public static string ToJson(this object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.None, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
        }

        public static string ToFormattedJson(this object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.Indented, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
        }

        public static string ToPartialJson(this object obj)
        {
            // Passing null as the property list means no property is removed. The converter is
            // tied to obj's runtime type, so nested values of that same type are camelCased too. A
            // null obj throws here on GetType.
            return JsonConvert.SerializeObject(obj, Formatting.None, new PartialJsonConverter(null, obj.GetType()));
        }

        #endregion
    }
}
