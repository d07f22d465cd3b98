/*
 * Decides whether the layout save action is enabled from a seven-value multi-binding. Any unset
 * binding, or a true seventh value, disables it. Otherwise the count of dirty CDT extensions
 * drives the result. For a CloudDirectory dial tone product with a current extension and a true
 * second value, the extension's appearance count in the CDT manager must also equal the count
 * placed on the pages.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using QuabeVia.Components.Cdt;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.Pagination
{
    public class LayoutSaveEnabledMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Pattern matching keeps a non-bool seventh value from throwing, and that value counts
            // only when it is true.
            if (values.Any(v => v == DependencyProperty.UnsetValue) || values[6] is bool b && b)
            {
                return false;
            }

            var dirtyCdtExtensions = (int)values[0];
            var signalControlOff = (bool)values[1];
            var currentExtension = (string)values[2];
            var userPreferenceCacheService = (UserPreferenceCacheService)values[3];
            var paginationService = (IPaginationService)values[4];
            var cdtManager = (ICdtManager)values[5];
            
            // Outside the CloudDirectory case, or with no extension chosen, any dirty extension is
            // enough to enable saving.
            if (userPreferenceCacheService.General.DialToneProduct != DialPlanProduct.CloudDirectory || string.IsNullOrEmpty(currentExtension) || !signalControlOff)
            {
                return dirtyCdtExtensions > 0;
            }
            
            // Check whether the number of provisioned appearances has changed.
            var currentlyProvisionedCdtAppearances = cdtManager.Extensions.First(p => p.ExtensionNumber == currentExtension).Appearances.Count();
            var paginationServiceProvisionedCdtAppearances = paginationService.ToProvisionedCdtAppearances(currentExtension);

            // For example, with 2 dirty extensions, 3 appearances in the manager and 2 on the
            // pages, this returns false.
            return dirtyCdtExtensions > 0 && currentlyProvisionedCdtAppearances == paginationServiceProvisionedCdtAppearances;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
