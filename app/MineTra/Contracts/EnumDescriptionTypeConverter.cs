/*
 * Renders enum values as the text of their DescriptionAttribute when converting to string, falling
 * back to the member name; conversions to any other type go to EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace MineTra.Contracts
{
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        public EnumDescriptionTypeConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value != null)
                {
                    // The field is looked up by the value's name, so a combined flags value such
                    // as "A, B" finds no field and returns an empty string, as a null value does.
                    FieldInfo fi = value.GetType().GetField(value.ToString());
                    if (fi != null)
                    {
                        var attributes = (DescriptionAttribute[]) fi.GetCustomAttributes(typeof (DescriptionAttribute), false);
                        // A missing or empty description falls back to the member name, so members
                        // without the attribute still display.
                        if ((attributes.Length == 0) || string.IsNullOrEmpty(attributes[0].Description))
                            return value.ToString();
                        return attributes[0].Description;
                    }
                }
                return string.Empty;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
