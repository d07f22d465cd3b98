/*
 * Maps a CdtAppearancePageSelectionMode to Visibility, showing an element only when the bound mode
 * equals the mode given as the converter parameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.Pagination
{
    public class LayoutCdtAppearancePageSelectionVisibilityConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or parameter collapses the element, because unboxing null into the enum
            // would throw.
            if (value == null || parameter == null)
            {
                return Visibility.Collapsed;
            }
            
            var check = (CdtAppearancePageSelectionMode)value;
            var target = (CdtAppearancePageSelectionMode)parameter;

            return check == target ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; binding back from Visibility is unsupported.
            throw new NotImplementedException();
        }
    }
}
