/*
 * A serializable snapshot of a page during layout editing, holding its name, favorite flag and
 * item descriptors. ToPage rebuilds a live FavoritePage or Page by converting each
 * EditPaginationItem against the current pagination service.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;

namespace QuabeVia.Components.Pagination
{
    [DataContract]
    public class EditPage
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public IList<EditPaginationItem> Items { get; set; }

        [DataMember]
        public bool IsFavorite { get; set; }

        public IPage ToPage(IPaginationLayoutEditService paginationLayoutEditService, IPaginationService paginationService)
        {
            // FavoritePage discards the Name assignment through its empty setter, so only regular
            // pages keep the stored name. Items must be non-null, or Select throws.
            if (IsFavorite)
                return new FavoritePage(paginationLayoutEditService)
                {
                    Name = Name,
                    Items = new ObservableCollection<IPaginationItem>(Items.Select(p=> p.ToPaginationItem(paginationLayoutEditService, paginationService)))
                };

            return new Page(paginationLayoutEditService)
            {
                Name = Name,
                Items = new ObservableCollection<IPaginationItem>(Items.Select(p=>p.ToPaginationItem(paginationLayoutEditService, paginationService)))
            };
        }

    }
}
