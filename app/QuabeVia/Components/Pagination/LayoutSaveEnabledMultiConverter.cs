/*
 * Multi-binding converter that decides whether saving the layout is enabled. It expects seven
 * bound values in fixed order: item count, dirty flag, current extension number, preference cache,
 * pagination service, speed-dial extension manager and a registration flag. It returns false while
 * any binding is unset or the flag is false. Outside CloudDialTone, with no current extension, or
 * when nothing is dirty, it only needs at least one item. Otherwise the pages plus the favorite
 * page must also hold exactly as many non-floating appearances of the current extension as that
 * extension has.
 */
using DrameNix.Common.Converters;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.ExtensionAppearances;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using DrameNix.Common.Components.UserPreferences;

namespace QuabeVia.Components.Pagination
{
    public class LayoutSaveEnabledMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The registration flag blocks only when it is a bool equal to false; a non-bool value
            // in that slot does not block.
            if (values.Any(v => v == DependencyProperty.UnsetValue) ||
                values[6] is bool isRegistered &&
                !isRegistered)
            {
                return false;
            }

            int itemsNum = (int)values[0];
            bool dirty = (bool)values[1];
            var currentExtension = (string)values[2];
            UserPreferenceCacheService cacheService = (UserPreferenceCacheService)values[3];

            if (cacheService.General.DialToneProduct != DialPlanProduct.CloudDialTone ||
                string.IsNullOrEmpty(currentExtension) || !dirty)
            {
                // Example: itemsNum 0 gives false here; 3 gives true.
                return itemsNum > 0;
            }

            var paginationService = (IPaginationService)values[4];
            var speedDialExtensionManager = (ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>)values[5];

            var extension = speedDialExtensionManager.Extensions.First(p => p.ExtensionNumber == currentExtension);
            // The favorite page is appended to a new list copied from Pages, so the service's own
            // collection is not modified.
            var pages = Enumerable.SelectMany(new System.Collections.Generic.List<IPage>(paginationService.Pages)
            {
                paginationService.FavoritePage
            }, p => p.Items).Where(p => !p.IsFloat && p.Item is ICdtExtensionAppearanceModel appearanceModel && appearanceModel.ExtensionViewModel.ExtensionNumber == currentExtension);

            var appearances = pages.Select(p => p.Item).OfType<ICdtExtensionAppearanceModel>();
            var currentAppearanceCount = appearances.Count();

            // Example: an extension with 3 appearances of which only 2 are placed on pages gives
            // false, even when itemsNum is positive.
            return itemsNum > 0 && extension.Appearances.Count() == currentAppearanceCount;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only; converting back throws.
            throw new NotSupportedException();
        }
    }
}
