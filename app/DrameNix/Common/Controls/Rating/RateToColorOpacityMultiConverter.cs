/*
 * Gives the opacity of one star in a rating row: the binding parameter is that star's Rate,
 * values[0] is the hovered rate and values[1] is the committed rate. With no hover, committed
 * stars show at 0.75. While hovering with two different rates, stars up to the lower one show
 * fully, and stars between the two show at 0.35 when the hover is higher and at 0.75 when it is
 * lower. Stars above both vanish.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace DrameNix.Common.Controls.Rating
{
    public class RateToColorOpacityMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // When either binding is not yet resolved, the star stays hidden.
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return 0d;
            }

            var btn = (Rate)parameter;
            var mouseOver = (Rate)values[0];
            var rate = (Rate)values[1];

            if (mouseOver == Rate.None)
            {
                if (rate == Rate.None)
                {
                    return 0.0;
                }

                if (rate >= btn)
                {
                    return 0.75;
                }

                return 0.0;
            }

            if (btn > rate && btn > mouseOver)
            {
                return 0.0;
            }

            if (rate == Rate.None)
            {
                if (mouseOver >= btn)
                {
                    return 1d;
                }

                return 0.0;
            }

            // Hovering exactly the committed rate dims its stars to 0.35; clicking there clears
            // the rating in RatingControl.OnRateExecuted.
            if (mouseOver == rate)
            {
                if (btn <= mouseOver)
                {
                    return 0.35;
                }

                return 0.0;
            }

            if (mouseOver > rate)
            {
                if (btn <= rate)
                {
                    return 1d;
                }

                return 0.35;
            }

            if (mouseOver < rate)
            {
                if (btn <= mouseOver)
                {
                    return 1d;
                }

                return 0.75;
            }

            return 0.0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
