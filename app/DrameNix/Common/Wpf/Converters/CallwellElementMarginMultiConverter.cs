/*
 * Turns an available width and a container into a symmetric horizontal Thickness whose left and
 * right margins shrink as the container's visible children claim more of that width; any other
 * input shape yields Binding.DoNothing, so the target keeps its value.
 */
using DrameNix.Common.Converters;
using MahApps.Metro.Controls;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DrameNix.Common.Wpf.Converters
{
    public class CallwellElementMarginMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length >= 2 && values[0] is double width)
            {
                if (values[1] is FrameworkElement element)
                {
                    var buttonCount = TreeHelper.GetChildObjects(element).Count(c => c is UIElement { Visibility: Visibility.Visible });

                    var maxMarginBase = 25;
                    var maxMargin = maxMarginBase * 2 * buttonCount;
                    var desiredMargin = 32 * buttonCount;

                    // We dont want to go negative.
                    var remainingMargin = Math.Max(width - desiredMargin, 1);

                    // Scales the capped leftover width to at most 25. Example: 3 visible children
                    // and width 200 give maxMargin 150, desired 96 and remaining 104, so 104 / 150
                    // * 25 ≈ 17.3 on each side.
                    var horizontalMargin = Math.Min(maxMargin, remainingMargin) / maxMargin * maxMarginBase;
                    return new Thickness(horizontalMargin, 0, horizontalMargin, 0);
                }
            }
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
