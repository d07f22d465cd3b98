/*
 * A serializable descriptor of one pagination slot, matched back to a live item by Id when a saved
 * layout is restored.
 */
using System.Linq;
using System.Runtime.Serialization;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.Pagination
{
    [DataContract]
    public class EditPaginationItem
    {
        [DataMember]
        public bool IsBlank { get; set; }

        [DataMember]
        public bool IsFloat { get; set; }

        [DataMember]
        public string Id { get; set; }

        public IPaginationItem ToPaginationItem(IPaginationLayoutEditService paginationLayoutEditService, IPaginationService paginationService)
        {
            //find the original item
            var originalItem = paginationService.AllItems.FirstOrDefault(p => p.Id == Id);

            // A float slot always yields a new FloatPaginationItem that wraps the matched item's
            // Item, or the blank item when nothing matches. Otherwise a blank flag or an unknown
            // Id gives a BlankPaginationItem, and only a known non-blank Id returns the existing
            // live instance.
            if (IsFloat)
            {
                return new FloatPaginationItem(paginationLayoutEditService)
                {
                    Item = originalItem?.Item ?? BlankDialPadItem.Instance
                };
            }

            if (IsBlank || originalItem == null) 
                return new BlankPaginationItem(paginationLayoutEditService);
           
            return originalItem;
        }
    }
}
