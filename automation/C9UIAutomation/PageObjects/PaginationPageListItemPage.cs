/*
 * Works on one pagination list item. It reads the item's label and number texts and selects the
 * item by mouse-clicking the item element itself.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
namespace C9UIAutomation.PageObjects
{
	public class PaginationPageListItemPage : PaginationPageListItemPageBase, IPaginationPageListItemPage, IPageBase
	{
		public PaginationPageListItemPage(IWindowElement windowElement, IElement element)
			: base(windowElement, element)
		{
		}
		public bool IsEnabled()
		{
			return GetPageSelectButton().Enabled;
		}
		public void Select()
		{
			IButtonElement pageSelectButton = GetPageSelectButton();
			// If IsTrueBeforeTimeOut never reports the button enabled, Select throws instead of
			// clicking.
			if (!Utils.IsTrueBeforeTimeOut(() => pageSelectButton.Enabled, 10000, 100))
			{
				throw new Exception("The button is not enabled");
			}
			pageSelectButton.MouseClick();
		}
		public int GetPageNumber()
		{
			// The number comes from int.Parse, so text "3" gives 3, and empty or non-numeric text
			// throws FormatException.
			return int.Parse(GetPageNumberText().Text);
		}
		public string GetPageLabel()
		{
			return GetPageTitleText().Text;
		}
	}
}
