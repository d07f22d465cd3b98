/*
 * Counts how often one CDT extension appears across all regular pages plus the favorites page.
 * Only non-float slots are counted, and only those whose item is an ICdtExtensionAppearanceModel
 * with a matching ExtensionNumber.
 */
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.CloudDialTone.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Pagination;

namespace QuabeVia.Components.Pagination
{
    public static class PaginationExtensions
    {
        public static int ToProvisionedCdtAppearances(this IPaginationService paginationService, string extension)
        {
            var cdtExtensions = ToPages(paginationService)
                .SelectMany(p => p.Items)
                .Where(p => !p.IsFloat)    // only non-float items count
                .Select(p => p.Item)
                .OfType<ICdtExtensionAppearanceModel>()
                .Where(p => p.ExtensionViewModel.ExtensionNumber == extension);

            return cdtExtensions.Count();
        }

        private static IEnumerable<IPage> ToPages(IPaginationService paginationService)
        {
            // Copies Pages into a new list before appending FavoritePage, so the service's own
            // collection is not modified.
            return new List<IPage>(paginationService.Pages) {paginationService.FavoritePage};
        }
    }
}
