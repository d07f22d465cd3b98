/*
 * Enables a control while the first bound value, a page count, is below the second, the total; for
 * example, 2 and 5 give true, and 5 and 5 give false.
 */
#region

using System;
using System.Globalization;
using System.Linq;
using DrameNix.Common.Converters;
using System.Windows;
using System.Windows.Data;

#endregion

namespace QuabeVia.Components.Community.Pagination
{
	public class PageCountToIsEnabledMultiConverter : CachedMarkupExtension, IMultiValueConverter
	{
		#region Public Methods

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values.Any(x => x == DependencyProperty.UnsetValue))
			{
				// An unset binding leaves the target unchanged, whereas an unparsable value gives
				// false.
				return Binding.DoNothing;
			}
			if (!int.TryParse(System.Convert.ToString(values[0]), out int pageCount) ||
			    !int.TryParse(System.Convert.ToString(values[1]), out int totalPageCount))
			{
				return false;
			}
			return pageCount < totalPageCount;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
			throw new NotImplementedException();

		#endregion
	}
}
