/*
 * Favorites page: a Page subclass with a constant name and display name and Number fixed at -1.
 * Deleting an item leaves an empty float slot instead of a BlankPaginationItem, and free space is
 * counted from empty float slots.
 */
using System.Linq;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;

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
        /// The setter ignores its input, so deserialization and EditPage.ToPage cannot rename this
        /// page.
        /// </summary>
        public override string Name
        {
            get { return "FAVORITES"; }
            set { }
        }

        /// <summary>
        /// Counts float slots still holding the blank item, minus two. For example, 10 empty float
        /// slots give 8, and fewer than two empty slots give a negative value.
        /// </summary>
        public override int AvailableSpace => Items.Count(p => p.IsFloat && p.IsBlank) - 2;

        public static IPage CreateBlankFavoritePage(int spacesPerPage, IPaginationLayoutEditService paginationLayoutEditService)
        {
            return new FavoritePage(paginationLayoutEditService)
            {
                Items =
                    new System.Collections.ObjectModel.ObservableCollection<IPaginationItem>(
                        Enumerable.Range(0, spacesPerPage)
                            .Select(x => new FloatPaginationItem(paginationLayoutEditService)))

            };
        }

        /// <summary>
        /// Every slot holding the target is replaced, not only the first one found.
        /// </summary>
        public override void DeleteItem(IPaginationItem targetItem)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] == targetItem)
                {
                    Items[i] = new FloatPaginationItem(PaginationLayoutEditService);
                }
            }
        }
    }
}
