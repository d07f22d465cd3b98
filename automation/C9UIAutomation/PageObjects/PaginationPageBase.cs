/*
 * Roots the pagination page at the "PaginationArea" element, found in the given window with the
 * shared static Locator and with no popup step. It also gives derived pages the page list and a
 * way to wrap list items.
 */
using C9UIAutomation.Elements;
namespace C9UIAutomation.PageObjects
{
	public class PaginationPageBase : PageBase
	{
		public PaginationPageBase(IWindowElement windowElement)
			: base(windowElement)
		{
			Element = WaitCreateElement<IElement>(Locator);
		}
		internal IListBoxElement GetPageList()
		{
			return WaitCreateElement<IListBoxElement>(Locate.ByAutomationId("PaginationItemsControl", ReferenceType.Relative, null));
		}
		internal PaginationPageListItemPageBase GetPageListItemPageBase(IElement listItemElement)
		{
			return new PaginationPageListItemPageBase(WindowElement, listItemElement);
		}
		internal static Locator Locator = Locate.ByAutomationId("PaginationArea", ReferenceType.Absolute, null);
	}
}
