/*
 * Global search. Search chains, and results come back as IGlobalSearchResultPage values in several
 * ways: all of them, those for a text, the first one, the selected one, or one by index among a
 * text's matches. A result can also be wrapped from an IElement.
 */
using System.Collections.Generic;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public interface IGlobalSearchPage
    {
        /// <summary>
        /// IsAnySelected lets callers check for a selection before calling
        /// GetSelectedSearchResultPage.
        /// </summary>
        bool IsAnySelected { get; }

        IGlobalSearchPage Search(string text);

        IGlobalSearchResultPage GetGlobalSearchResultPage(IElement element);
        List<IGlobalSearchResultPage> GetSearchResultPageList();
        List<IGlobalSearchResultPage> GetSearchResultPages(string text);

        IGlobalSearchResultPage GetFirstSearchResultPage(string text);
        IGlobalSearchResultPage GetSelectedSearchResultPage();
        IGlobalSearchResultPage GetSearchResultAtIndexPage(string text, int index);
        void Close();
    }
}
