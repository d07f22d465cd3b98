namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;

    /// <summary>
    /// Search result row for a neighbour; only the name text lookup is added to the search result
    /// base.
    /// </summary>
    public class NeighborSearchResultPageBase : SearchResultPageBase
    {
        internal NeighborSearchResultPageBase(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        internal ITextElement GetText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("SearchNeighborName", ReferenceType.Relative));
        }
    }
}
