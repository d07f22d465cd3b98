// Stands in for the page choices that the pagination service and the layout editor offer in the
// page pickers: a page of the layout, the favorite page, and a blank choice for a new page.
using DrameNix.Contracts.Pagination;

namespace DrameNix.Common.Components.Pagination
{
    public class ConnectionPage : IConnectionPage
    {
        public ConnectionPage(IPage page)
        {
            Page = page;
            Name = page?.DisplayName;
        }

        public IPage Page { get; set; }

        public string Name { get; set; }

        public bool IsSelectable { get; set; } = true;

        public bool IsVisible => true;

        public string[] MultiSearch => null;
    }

    public class FavoriteConnectionPage : ConnectionPage
    {
        public FavoriteConnectionPage(IPage favoritePage) : base(favoritePage)
        {
        }
    }

    /// <summary>
    /// No page yet: choosing it places the item on a new page.
    /// </summary>
    public class BlankConnectionPage : ConnectionPage
    {
        public BlankConnectionPage() : base(null)
        {
            Name = "New Page";
        }
    }
}
