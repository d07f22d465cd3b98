/*
 * Computes a symmetric horizontal margin for each call-well element so the visible elements share
 * the available width. The margin starts at 25 per side and shrinks proportionally once the
 * combined spacing exceeds the width left after a 32-unit allowance per element.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using MahApps.Metro.Controls;
using DrameNix.Common.Converters;

namespace QuabeVia.Converter
{
    
    public class CallwellElementMarginMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            if (values.Length >= 2)
            {
                if (values[0] is double availableWidth)
                {
                    var listbox = values[1] as FrameworkElement;

                    if (listbox != null)
                    {
                        // Only children whose Visibility is Visible are counted, so collapsed or
                        // hidden ones take no space.
                        var visibleCount = listbox.GetChildObjects().Count(c => c is UIElement uie && uie.Visibility == Visibility.Visible);

                        // spacing between element sizes
                        var spacing = 25;

                        var desiredElementWidth = spacing * 2 * visibleCount;

                        // button margin size 
                        var widthOfMargins = 32 * visibleCount;

                        // The floor of 1 keeps the factor positive when the margin allowances
                        // alone exceed the width.
                        var maxWidthWithMargins = Math.Max(availableWidth - widthOfMargins, 1);

                        // For example, 4 visible children give a desired width of 200. At width
                        // 400 the available width is 272, the factor is 1 and the margin is 25. At
                        // width 228 the available width is 100, the factor is 0.5 and the margin
                        // is 12.5.
                        var factor = Math.Min(desiredElementWidth, maxWidthWithMargins) / desiredElementWidth;

                        var finalMargin = factor * spacing;

                        return new Thickness(finalMargin, 0, finalMargin, 0);
                    }

                }
            }

            return Binding.DoNothing;
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
