/*
 * Wraps one list item element. The constructor stores the element as Element, and the getters find
 * the label and number texts by automation id.
 */
using C9UIAutomation.Elements;
namespace C9UIAutomation.PageObjects
{
	public class PaginationPageListItemPageBase : PageBase
	{
		public PaginationPageListItemPageBase(IWindowElement windowElement, IElement element)
			: base(windowElement)
		{
			Element = element;
		}
		internal IButtonElement GetPageSelectButton()
		{
			// CreateElement with ByElement uses the stored item element itself as the button
			// instead of looking for a child control.
			return CreateElement<IButtonElement>(Locate.ByElement(Element));
		}
		internal ITextElement GetPageTitleText()
		{
			return WaitCreateElement<ITextElement>(Locate.ByAutomationId("PaginationPagePageLabelText", ReferenceType.Relative, null));
		}
		internal ITextElement GetPageNumberText()
		{
			return WaitCreateElement<ITextElement>(Locate.ByAutomationId("PaginationPagePageNumberText", ReferenceType.Relative, null));
		}
	}
}
