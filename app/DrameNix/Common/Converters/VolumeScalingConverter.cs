/*
 * Scales a value v by the ConverterParameter p to round(v × 30 / p) and back to v × p / 30; with p
 * = 100, 50 shows as 15 and 15 returns as 50.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DrameNix.Common.Converters
{
	[ValueConversion(typeof(double), typeof(double))]
	public class VolumeScalingConverter : CachedMarkupExtension, IValueConverter
	{
		public static VolumeScalingConverter Default = new VolumeScalingConverter();

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var p = System.Convert.ToDouble(parameter);
			// Only this direction rounds, so a round trip can drift: with p = 100, 33 shows as 10
			// and returns as 33.33.
			return Math.Round(System.Convert.ToDouble(value) * (30d / p));
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var p = System.Convert.ToDouble(parameter);
			return System.Convert.ToDouble(value) * (p / 30d);
		}
	}
}
