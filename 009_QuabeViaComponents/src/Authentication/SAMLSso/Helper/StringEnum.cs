/*
 * Reads the StringValue attribute on an enum member, so an enum value can carry a text form. The
 * base login step uses it to get the SAML namespace strings for its XPath lookup.
 */
using System;
using System.Reflection;

namespace QuabeVia.Components.Authentication.SAMLSso.Helper
{
    public class StringValue : Attribute
    {
        public StringValue(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
    public static class StringEnum
    {
        public static string GetStringValue(Enum value)
        {
            string output = null;
            Type type = value.GetType();

            var fi = type.GetField(value.ToString());

            // Only the first StringValue attribute is read; a member without one returns null.
            if (fi.GetCustomAttributes(typeof(StringValue), false) is StringValue[] attrs && attrs.Length > 0)
            {
                output = attrs[0].Value;
            }


            return output;
        }

    }
}
