/*
 * Multi-binding converter that decides whether an item is enabled by asking a command whether it
 * can execute for that item. It expects the item first and the command second.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using DrameNix.Common.Converters;


namespace DrameNix.Common.Behavior
{
    public class SearchControlItemIsEnabledConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing leaves the target's current value in place while any source is
            // still null or unset.
            if (values == null || values.Length == 0 || values.Any(v => v == DependencyProperty.UnsetValue || v == null))
                return Binding.DoNothing;

            var item = values[0];
            var command = values[1] as ICommand;
            // A second value that is not an ICommand yields false.
            return command?.CanExecute(item) ?? false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
