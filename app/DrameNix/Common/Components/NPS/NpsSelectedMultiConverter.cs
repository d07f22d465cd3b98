/*
 * Multi-value converter that reports whether a rating option is the selected one.
 */
using DrameNix.Common.Converters;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DrameNix.Common.Components.NPS
{
    public class NpsSelectedMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns true only when there are at least three values, none null or unset,
            // values[0] is true, and values[1] and values[2] parse from their text to the same
            // integer. For example, (true, 7, "7") gives true, while (false, 7, 7) or (true, "x",
            // 7) give false.
            if (values != null && values.Any() && !values.Contains(DependencyProperty.UnsetValue) &&
                !values.Any(v => v == null) && values.Length >= 3 && values[0] is bool isSelected && isSelected &&
                int.TryParse(values[1].ToString(), out var value) && int.TryParse(values[2].ToString(), out var selectedRating))
            {
                return value == selectedRating;
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
