/*
 * Works out whether an element is shown from two bound flags in a multi-binding. The element is
 * Visible only when the first flag is true and the second is false. Conversion runs one way only.
 */
namespace QuabeVia.Components.DialBoard
{
	using System;
	using System.Globalization;
	using System.Linq;
	using System.Windows;
	using System.Windows.Data;
	using DrameNix.Common.Converters;

	public class BroadcastVolumeMeterVisibilityConverter : CachedMarkupExtension, IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// A binding that has not resolved yet delivers UnsetValue, which would fail the bool
			// casts below, so such input yields Collapsed.
			if (values.Any(v => v == DependencyProperty.UnsetValue))
			{
				return Visibility.Collapsed;
			}
			var dialBoardClean          = (bool)values[0];
			var callsDirectoryIsEnabled = (bool)values[1];

			return dialBoardClean && !callsDirectoryIsEnabled ? Visibility.Visible : Visibility.Collapsed;
		}

		public object[] ConvertBack(object value,  Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
