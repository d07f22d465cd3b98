/*
 * Turns a pagination adapter into the page label shown for an item: Unassigned, Favorite, Page n
 * or Multi Pages.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Converters;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.Pbx;

namespace QuabeVia.Components.Community.Pagination {
    public class EmptyPageNumberConverter : CachedMarkupExtension, IValueConverter {
        #region Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value == null)
                return Binding.DoNothing;
            var adapter = (IPaginationItemAdapter) value;
            // PBX and CDT extension appearances can sit on several pages, so their label comes
            // from the LineAppearancePages count: none gives Unassigned, one gives that page
            // (Favorite for -1), and more gives Multi Pages.
            if (adapter.PaginationItem.Item is IPbxExtensionAppearanceViewModel || adapter.PaginationItem.Item is ICdtExtensionAppearanceModel) {
                if (adapter.LineAppearancePages.Count == 0)
                    return "Unassigned";
                if (adapter.LineAppearancePages.Count == 1) {
                    var pageNumber = adapter.LineAppearancePages.First();
                    return pageNumber == -1 ? "Favorite" : $"Page {pageNumber}";
                }

                return "Multi Pages";
            }

            // Other items use their single PageNumber: 0 gives Unassigned, -1 gives Favorite, and
            // 3 gives Page 3.
            return System.Convert.ToInt32(adapter.PageNumber) == 0 ? "Unassigned" : adapter.PageNumber == -1 ? "Favorite" : $"Page {adapter.PageNumber}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

        #endregion
    }
}
