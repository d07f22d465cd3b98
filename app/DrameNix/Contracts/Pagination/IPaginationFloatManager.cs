/*
 * Declares the manager for float items across pages: the favorite page, visible items, activity
 * items, and a compact viewport given by width, height and vertical offset.
 */
using System.Collections.Generic;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;

namespace DrameNix.Contracts.Pagination
{


    public interface IPaginationFloatManager
    {
        void SetFavoritePage(IList<IDialPadItem> items, IPage page);
        void SetItem(IActivityDialPadItem item, bool isInActivitiesLit);
        void SetVisibleItems(IList<IDialPadItem> items);
        bool IsOnFavorites(IDialPadItem item);
        void Clear();
        /// <summary>
        /// Init takes both the edit service and the pagination service, so it needs both before it
        /// can coordinate.
        /// </summary>
        void Init(IPaginationLayoutEditService paginationLayoutEditService, IPaginationService paginationService );
        void RemoveFloatAndClear();
        /// <summary>
        /// IsInCompactViewport tests an item against the width, height and offset last given here.
        /// </summary>
        void SetViewPortForCompact(double viewportWidth, double viewportHeight, double verticalOffset);
        bool IsInCompactViewport(IDialPadItem item);
    }


}
