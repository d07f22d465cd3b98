/*
 * Selects pages in the pagination list by label or by number. A search wraps each list item in a
 * PaginationPageListItemPage and keeps the first item whose label or number matches. SelectPage
 * passes that search to Utils.IsTrueBeforeTimeOut, throws if the result is false, and otherwise
 * calls Select on the match.
 */
using System;
using System.Linq;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
namespace C9UIAutomation.PageObjects
{
	public class PaginationPage : PaginationPageBase, IPaginationPage
	{
		public PaginationPage(IWindowElement windowElement)
			: base(windowElement)
		{
		}
		public void SelectPage(string pageLabel)
		{
			IPaginationPageListItemPage pageToSelect = null;
			// The lambda writes pageToSelect through the out parameter. After a true result, the
			// captured variable holds the match from the last evaluation.
			if (!Utils.IsTrueBeforeTimeOut(() => TryGetPageItem(pageLabel, out pageToSelect), 10000, 100) || pageToSelect == null)
			{
				throw new Exception("Could not find page labelled " + pageLabel);
			}
			pageToSelect.Select();
		}
		public void SelectPage(int pageNumber)
		{
			IPaginationPageListItemPage pageToSelect = null;
			// Unlike the label overload, this one treats a disabled page as not found.
			if (!Utils.IsTrueBeforeTimeOut(() => TryGetPageItem(pageNumber, out pageToSelect) && pageToSelect != null && pageToSelect.IsEnabled(), 10000, 100))
			{
				throw new Exception(string.Format("Could not find page number {0}", pageNumber));
			}
			pageToSelect.Select();
		}
		public bool IsPageInList(string pageLabel)
		{
			// Only one search is made here, with no call to IsTrueBeforeTimeOut.
			return TryGetPageItem(pageLabel, out var _);
		}
		private bool TryGetPageItem(string pageLabel, out IPaginationPageListItemPage pageToGet)
		{
			// The query runs lazily, so FirstOrDefault stops at the first match and duplicate
			// labels resolve to the earliest item. String Equals is case-sensitive.
			return (pageToGet = (from pageItem in from IListBoxItemElement item in GetPageList().GetItems()
				select GetPageListItemPage(item)
				where pageItem.GetPageLabel().Equals(pageLabel)
				select pageItem).FirstOrDefault()) != null;
		}
		private bool TryGetPageItem(int pageNumber, out IPaginationPageListItemPage pageToGet)
		{
			// Every item before the match has its number parsed with int.Parse, so an earlier item
			// with non-numeric text throws instead of being skipped.
			return (pageToGet = (from pageItem in from IListBoxItemElement item in GetPageList().GetItems()
				select GetPageListItemPage(item)
				where pageItem.GetPageNumber() == pageNumber
				select pageItem).FirstOrDefault()) != null;
		}
		private IPaginationPageListItemPage GetPageListItemPage(IListBoxItemElement element)
		{
			return new PaginationPageListItemPage(WindowElement, element);
		}
	}
}
