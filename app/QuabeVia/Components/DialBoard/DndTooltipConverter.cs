/*
 * Builds a DND tooltip from two bound booleans.
 */
namespace QuabeVia.Components.DialBoard
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using DrameNix.Common.Converters;

    public class DndTooltipConverter : CachedMarkupExtension, System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // While any binding is still unresolved, DoNothing keeps the current tooltip instead
            // of failing the casts below.
            if (values.Any(x => x == DependencyProperty.UnsetValue))
            {
                return System.Windows.Data.Binding.DoNothing;
            }

            // values[0] picks the ON/OFF text and values[1] selects the re-login wording. For
            // example, (true, true) gives "Please re-login to update DND from DND:ON" and (false,
            // false) gives "DND:OFF".
            var value = (bool)values[0];
            var enabled = (bool)values[1];
            var text = value ? "DND:ON" : "DND:OFF";
            if (!enabled)
                return text;
            else
                return $"Please re-login to update DND from {text}";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only one-way multi-bindings are supported.
            throw new NotSupportedException();
        }
    }
}
