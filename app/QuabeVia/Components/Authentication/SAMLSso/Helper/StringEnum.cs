/*
 * Reads the text attached to an enum member by the StringValue attribute and returns null when the
 * member has none.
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
            // A value with no matching named field, such as an undefined number, makes GetField
            // return null and this line throw.
            var stringValues = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(StringValue), false) as StringValue[];
            if (stringValues != null && stringValues.Length > 0)
            {
                output = stringValues[0].Value;
            }
            return output;
        }
    }
}
