/*
 * Enables a delete button from three bound values: page count, total page count and a can-delete
 * flag, each turned into a string and parsed. An unset binding or any unparsable value gives
 * false.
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
	public class DeleteButtonEnabledMultiConverter : CachedMarkupExtension, IMultiValueConverter
	{
		#region Public Methods

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values.Any(x => x == DependencyProperty.UnsetValue))
			{
				return false;
			}
			if (!int.TryParse(System.Convert.ToString(values[0]), out int pageCount) ||
			    !int.TryParse(System.Convert.ToString(values[1]), out int totalPageCount) ||
			    !bool.TryParse(System.Convert.ToString(values[2]), out bool canDelete))
			{
				return false;
			}
			// For example, 5 and 4 with true gives true, while 4 and 4 gives false.
			return pageCount > totalPageCount && canDelete;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
			throw new NotImplementedException();

		#endregion
	}
}
