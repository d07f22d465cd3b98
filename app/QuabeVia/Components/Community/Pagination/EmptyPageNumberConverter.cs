/*
 * Builds the page label for a pagination item adapter. PBX and CDT extension appearances are
 * labelled from their LineAppearancePages list: none gives "Unassigned", one gives "Page n" or
 * "Favorite" for -1, and more than one gives "Multi Pages". Other items use PageNumber the same
 * way, with 0 meaning "Unassigned".
 */
#region

using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.Pbx.Contracts;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Converters;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;

#endregion

namespace QuabeVia.Components.Community.Pagination
{
	public class EmptyPageNumberConverter : CachedMarkupExtension, IValueConverter
	{
		#region Public Methods

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null value leaves the target unchanged.
			if (value == null)
			{
				return Binding.DoNothing;
			}

			// Any non-null value that is not an adapter throws here.
			var paginationItem = (IPaginationItemAdapter) value;

			if (paginationItem.PaginationItem.Item is IPbxExtensionAppearanceViewModel ||
			    paginationItem.PaginationItem.Item is ICdtExtensionAppearanceModel)
			{
				if (paginationItem.LineAppearancePages.Count == 0)
				{
					return "Unassigned";
				}

				if (paginationItem.LineAppearancePages.Count == 1)
				{
					var number = paginationItem.LineAppearancePages.First();
					// A single page 3 gives "Page 3", while a single -1 gives "Favorite".
					if (number == -1)
					{
						return "Favorite";
					}
					return $"Page {number}";
				}
				return "Multi Pages";
			}
			if (System.Convert.ToInt32(paginationItem.PageNumber) != 0)
			{
				if (paginationItem.PageNumber == -1)
				{
					return "Favorite";
				}
				return $"Page {paginationItem.PageNumber}";
			}
			return "Unassigned";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			=> throw new NotImplementedException();

		#endregion
	}
}
