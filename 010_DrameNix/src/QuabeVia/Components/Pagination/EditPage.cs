/*
 * Serializable page snapshot holding a name, a list of item references and a favorite flag, marked
 * with DataContract for DataContractSerializer round-trips. ToPage rebuilds a live page by
 * resolving each item through EditPaginationItem.ToPaginationItem against the service's cached
 * items. A rebuilt page can therefore share item instances with the running layout.
 */
using System.Collections.Generic;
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
            // A favorite snapshot becomes a FavoritePage, whose Name setter discards its value, so
            // the stored Name has no effect on that branch.
            if (IsFavorite)
            {
                return new FavoritePage(paginationLayoutEditService)
                {
                    Name = Name,
                    Items =
                        new System.Collections.ObjectModel.ObservableCollection<IPaginationItem>(
                            Items.Select(p => p.ToPaginationItem(paginationLayoutEditService, paginationService)))
                };
            }

            // Items must be non-null in both branches, because Select is called on it directly.
            return new Page(paginationLayoutEditService)
            {
                Name = Name,
                Items =
                    new System.Collections.ObjectModel.ObservableCollection<IPaginationItem>(Items.Select(p => p.ToPaginationItem(paginationLayoutEditService, paginationService)))
            };
        }
    }
}
