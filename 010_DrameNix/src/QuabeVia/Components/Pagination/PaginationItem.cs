/*
 * Concrete pagination slot that always holds real content: it is never blank and keeps the base
 * class's non-float behavior.
 */
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.Pagination
{
  public class PaginationItem : PaginationItemBase
  {
    public PaginationItem(IDialPadItem item, IPaginationLayoutEditService paginationLayoutEditService)
      : base(item, paginationLayoutEditService)
    {
    }

    public override bool IsBlank => false;
  }
}
