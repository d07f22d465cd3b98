/*
 * Shows an element only for the four completed step levels CompletedUnknown, CompletedMuting,
 * CompletedUnmuting and CompletedSpeed; every other level collapses it.
 */
using System;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using DrameNix.Common.Pbx;

namespace DalbeDex.Common.Converters.Converters
{
    [ValueConversion(typeof(string), typeof(Visibility))]
    public class PbxFinalStateStepVisibilityConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is converted to a string and parsed by name, so either an enum value or a
            // matching name works. A null value or an unknown name throws instead of collapsing.
            // Example: "CompletedSpeed" gives Visible.
            var parsed = (PbxStepResultLevel)Enum.Parse(typeof(PbxStepResultLevel), value.ToString());
            if (parsed == PbxStepResultLevel.CompletedUnknown ||
                parsed == PbxStepResultLevel.CompletedMuting ||
                parsed == PbxStepResultLevel.CompletedUnmuting ||
                parsed == PbxStepResultLevel.CompletedSpeed)
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
