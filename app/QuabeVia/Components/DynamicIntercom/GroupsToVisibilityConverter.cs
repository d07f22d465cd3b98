/*
 * Multi-binding converter that collapses an element only when the groups string is null or empty
 * and the media flag is false; in every other case the element is Visible.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.DynamicIntercom
{
    public class GroupsToVisibilityConverter : CachedMarkupExtension, IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // While either binding is unset, it returns false rather than a Visibility value.
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return false;
            }

            // Direct casts: a non-string first value or a non-bool second value throws
            // InvalidCastException.
            var groups  = (string)values[0];
            var mediaEnabled = (bool)values[1];
            return string.IsNullOrEmpty(groups) && !mediaEnabled ? Visibility.Collapsed : Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
