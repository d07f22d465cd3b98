/*
 * Wraps a dial pad item as an ordinary pagination slot that is never blank and, through the base
 * default, never a float.
 */
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;

#nullable enable
namespace QuabeVia.Components.Pagination
{
    public class PaginationItem : PaginationItemBase
    {
        public PaginationItem(IDialPadItem item, IPaginationLayoutEditService paginationLayoutEditService) : base(item, paginationLayoutEditService)
        {
        }

        public override bool IsBlank => false;
    }
}
