using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.DialBoard
{
    public class LayoutDeleteButtonEnableMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Expects an int count and a bool. A count of 3 with false gives true, while a count of 0
        /// or true gives false.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(v => Equals(v, DependencyProperty.UnsetValue)))
            {
                return Binding.DoNothing;
            }

            //can delete only the current dial board layout - and only if it's not empty and it's not a fixed layout
            return (int)values[0] > 0 && (bool)values[1] == false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
