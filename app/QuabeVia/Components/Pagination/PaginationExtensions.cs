/*
 * Queries over the pagination service and its pages for provisioned CDT appearances, room for a
 * new page and free float slots on the favorite page.
 */
using QuabeVia.Components.Cdt;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.CloudDialTone.Contracts;

namespace QuabeVia.Components.Pagination
{
    public static class PaginationExtensions
    {
        public static int ToProvisionedCdtAppearances(this IPaginationService paginationService, string extension)
        {
            // Counts across every regular page plus the favorite page, leaving out float slots,
            // and matches CDT appearances by extension number.
            return ToPages(paginationService)
                .SelectMany(p => p.Items)
                .Where(p => !p.IsFloat)
                .Select(p => p.Item)
                .OfType<ICdtExtensionAppearanceModel>()
                .Count(p => p.ExtensionViewModel.ExtensionNumber == extension);
        }

        public static bool CanAddPage(this IPaginationService paginationService)
        {
            // For example, a maximum of 5 with 5 pages gives false.
            return paginationService.ApplicationSizeService.MaximumPages > paginationService.Pages.Count();
        }

        public static bool FavoriteHasSpace(this IPage favoritePage)
        {
            // The favorite page keeps at least two empty float slots, so it has space while more
            // than two are left.
            return favoritePage.Items.Count(p => p.IsFloat && p.IsBlank) > 2;
        }

        private static IEnumerable<IPage> ToPages(IPaginationService paginationService)
        {
            // The favorite page is added after the regular pages.
            return new List<IPage>(paginationService.Pages) { paginationService.FavoritePage };
        }
    }
}
