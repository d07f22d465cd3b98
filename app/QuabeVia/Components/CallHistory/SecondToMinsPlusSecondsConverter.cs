/*
 * One-way WPF converter that shows a whole number of seconds as minutes and two-digit seconds.
 * ConvertBack leaves the source unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.CallHistory
{
    public class SecondToMinsPlusSecondsConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws unless value is a boxed int. For example, 125 gives 2
            // minutes and 5 seconds, which displays as "2:05".
            var num = (int)value;
            var seconds = num % 60;
            var minutes = Math.Floor((double)num / 60);
            var secondsText = (seconds < 10 ? "0" : "") + seconds;
            return minutes + ":" + secondsText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
