// Stands in for the reverse boolean converter that the audio device pickers (033
// AudioItemComboBoxBindingBehavior) bind through; no part holds it. Written from its callers.
using System;
using System.Globalization;
using System.Windows.Data;

namespace DrameNix.Common.Converters
{
    /// <summary>
    /// Turns true into false and false into true, both ways.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(bool))]
    public class ReverseBooleanConverter : IValueConverter
    {
        public static readonly ReverseBooleanConverter Default = new ReverseBooleanConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
