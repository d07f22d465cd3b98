/*
 * Copies a page's items and naming fields into a cache, putting each entry's Item into a new list.
 * Equality and hash code follow the wrapped page object, so two caches built from the same page
 * compare equal.
 */
using C9CloudHub.Contracts.Elements.Pages;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Pagination;
using System.Collections.Generic;
using System.Linq;

namespace C9CloudHub.Elements.Page
{
    public class PageCloudHubCache : IPageCloudHubCache
    {
        public PageCloudHubCache(IPage page)
        {
            // When the page is null, every property keeps its default value.
            if (page != null)
            {
                Items = page.Items.Select(x => x.Item).ToList();
                IsBlank = page.IsBlank;
                Name = page.Name;
                DisplayName = page.DisplayName;
                Underlying = page;
                Number = page.Number;
            }
        }

        public IList<IDialPadItem> Items { get; }

        public bool IsBlank { get; }

        public string Name { get; }

        public string DisplayName { get; }

        public IPage Underlying { get; }

        public int Number { get; }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return Underlying.GetHashCode();
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // The == operator compares the two IPage references, because operators are not looked
            // up through interface types.
            return obj is IPageCloudHubCache other && Underlying == other.Underlying;
        }
    }
}
