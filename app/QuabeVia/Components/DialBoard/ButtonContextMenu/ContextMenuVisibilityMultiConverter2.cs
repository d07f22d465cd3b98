namespace QuabeVia.Components.DialBoard.ButtonContextMenu
{
    using DrameNix.Common.Converters;
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Simpler variant: it sets Visible when slot 0 is true and otherwise leaves the target
    /// unchanged, also when slot 0 is unset or not a bool.
    /// </summary>
    public class ContextMenuVisibilityMultiConverter2 : CachedMarkupExtension, IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if(values == null || !values.Any())
            {
                return Binding.DoNothing;
            }

            if(!(values[0] is bool flag) || !flag)
            {
                return Binding.DoNothing;
            }

            return Visibility.Visible;
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
