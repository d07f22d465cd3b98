/*
 * Holds either a non-empty string or a non-null T, chosen by which constructor is called. Each
 * constructor throws ArgumentNullException on empty or null input.
 */
using System;

namespace DrameNix.Common.Models
{
    public class StringOr<T>
    {
        public StringOr(string stringValue)
        {
            if (string.IsNullOrEmpty(stringValue))
            {
                throw new ArgumentNullException(nameof(stringValue));
            }

            StringValue = stringValue;
        }

        public StringOr(T value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            Value = value;
        }

        public string StringValue { get; }

        public T Value { get; }

        /// <summary>
        /// True only for an instance built from a T: a string-built instance has a non-empty
        /// StringValue, and a T-built one has a null StringValue and a non-null Value.
        /// </summary>
        public bool HasValue => string.IsNullOrEmpty(StringValue) && !(Value is null);
    }
}
