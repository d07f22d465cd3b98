/*
 * Picks the header text for a pagination item. A PBX extension appearance shows its button label
 * formatted by LineAppearanceButtonLabel with the extension's display name, and any other item
 * shows its ResultHeader.
 */
#region

using System;
using System.Globalization;
using System.Windows.Data;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Utility;
using DrameNix.Common.Converters;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.Pagination;

#endregion

namespace QuabeVia.Components.Community.Pagination
{
	public class PaginationItemExtensionConverter : CachedMarkupExtension, IValueConverter
	{
		#region Public Methods

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Anything that is not a PaginationItem, including null, leaves the target unchanged.
			if (value == null || !(value is PaginationItem paginationItem))
			{
				return Binding.DoNothing;
			}

			if (paginationItem.Item is IPbxExtensionAppearanceViewModel lineAppearanceModel)
				return lineAppearanceModel.ButtonLabel.LineAppearanceButtonLabel(
					lineAppearanceModel.ExtensionViewModel.Extension.DisplayName);

			return paginationItem.ResultHeader;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
			throw new NotImplementedException();

		#endregion
	}
}
