/*
 * Supplies the header text for a pagination item, and input that is not a PaginationItem leaves
 * the target unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DrameNix.Common.Converters;
using QuabeVia.Components.Pagination;
using QuabeVia.Components.Pbx;

namespace QuabeVia.Components.Community.Pagination
{
    public class PaginationItemExtensionConverter : CachedMarkupExtension, IValueConverter
    {
        #region Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || !(value is PaginationItem paginationItem))
                return Binding.DoNothing;
            // PBX extension appearances build their label from the button label and the
            // extension's display name through LineAppearanceButtonLabel; every other item shows
            // its ResultHeader.
            if (paginationItem.Item is IPbxExtensionAppearanceViewModel pbxExtensionAppearanceViewModel)
                return pbxExtensionAppearanceViewModel.ButtonLabel.LineAppearanceButtonLabel(pbxExtensionAppearanceViewModel.ExtensionViewModel.Extension.DisplayName);
            return paginationItem.ResultHeader;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
