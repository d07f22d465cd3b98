using System;
using System.Globalization;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.Transcription
{
	public class MaxHeightConverter : CachedMarkupExtension, IValueConverter
	{
		/// <summary>
		/// Leaves 25 pixels of headroom below the bound height, and never goes below 0. For
		/// example, 300 gives 275 and 10 gives 0.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Math.Max(0, (double)value - 25);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
