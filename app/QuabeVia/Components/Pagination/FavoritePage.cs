/*
 * A special page shown as FAVORITES, with a fixed name and page number -1, whose slots are float
 * items that become empty floats when cleared.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Elements.Page;

namespace QuabeVia.Components.Pagination
{
    public class FavoritePage : Page
    {
        public FavoritePage(IPaginationLayoutEditService paginationLayoutEditService) 
            : base(paginationLayoutEditService)
        {
        }

        public override string DisplayName => "FAVORITES";

        public override bool IsFavorite => true;

        public override int Number => -1;

        /// <summary>
        /// Two empty float slots are held back.
        /// </summary>
        public override int AvailableSpace => Items.Count(p => p.IsFloat && p.IsBlank) - 2;

        public override string Name
        {
            get => "FAVORITES";
            // Assignments are discarded, so the name always reads FAVORITES, including when
            // EditPage sets it.
            set { }
        }
      public static IPage CreateBlankFavoritePage(int spacesPerPage, IPaginationLayoutEditService paginationLayoutEditService)
      {
          // Every slot starts as an empty float, one for each of spacesPerPage.
          return new FavoritePage(paginationLayoutEditService)
          {
              Items = new ObservableCollection<IPaginationItem>(Enumerable.Range(0, spacesPerPage).Select(x=> new FloatPaginationItem(paginationLayoutEditService)))
          };
      }

      public override void DeleteItem(IPaginationItem targetItem)
      {
          // Deleting replaces each slot holding that same reference with a new empty float, so the
          // page keeps its size instead of losing the slot.
          for (int i = 0; i < Items.Count; i++)
              if (Items[i] == targetItem)
                  Items[i] = new FloatPaginationItem(PaginationLayoutEditService);
      }

        public override IPageCloudHubCache GenerateStaticCloudHubCache()
        {
            return new FavoritePageCloudHubCache(this);
        }
    }
}
