/*
 * Shows a bound value as indented JSON. Anything that does not parse as a JSON object is shown as
 * its plain text instead.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuabeVia.Components.TraderMonitor
{
    public class JsonFormatConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            var result = value.ToString();
            if (string.IsNullOrEmpty(result))
                return string.Empty;

            // A JSON array or malformed text makes JObject.Parse throw, so the catch returns the
            // unchanged string. For example, "abc" stays "abc".
            try
            {
                return JObject.Parse(result).ToString(Formatting.Indented);
            }
            catch
            {
                return value.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
