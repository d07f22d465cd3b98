/*
 * Serializable reference to one page slot, storing only an Id and two flags. ToPaginationItem
 * rebuilds the live slot by looking the Id up in the pagination service's AllItems.
 */
using System.Linq;
using System.Runtime.Serialization;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Pagination;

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
            var cachedItem = paginationService.AllItems.FirstOrDefault(p => p.Id == Id);

            // A float slot is always rebuilt as a new FloatPaginationItem wrapper. An Id with no
            // match leaves that wrapper holding the shared blank dial pad item.
            if (IsFloat)
            {
                return new FloatPaginationItem(paginationLayoutEditService) {Item = cachedItem?.Item  ?? BlankDialPadItem.Instance};
            }

            // An Id with no cached match becomes a new blank slot rather than failing.
            if (IsBlank || cachedItem == null)
            {
                return new BlankPaginationItem(paginationLayoutEditService);
            }

            return cachedItem;
        }
    }
}
