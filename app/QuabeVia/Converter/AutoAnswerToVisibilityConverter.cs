/*
 * Shows an element only when auto-answer is on and the intercom is not offline, converting one way
 * from two bound values, a bool and an IntercomState.
 */
using DrameNix.Common.Converters;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using C9StateMachine;

namespace QuabeVia.Converter
{
    public class AutoAnswerToVisibilityConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // An unset source value, such as one whose binding has not resolved yet, collapses the
            // element instead of failing the casts below.
            if (values.Any(x => x == DependencyProperty.UnsetValue))
            {
                return Visibility.Collapsed;
            }

            var autoAnswer = (bool)values[0];
            var state = (IntercomState)values[1];

            return !autoAnswer || state.IsOffline
                ? Visibility.Collapsed
                : Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
