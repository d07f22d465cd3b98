namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;

    /// <summary>
    /// Search result row for a neighbour; the name and groups text lookups are added to the search
    /// result base.
    /// </summary>
    public class NeighborSearchResultPageBase : SearchResultPageBase
    {
        internal NeighborSearchResultPageBase(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        internal ITextElement GetNeighborNameText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("SearchNeighborName", ReferenceType.Relative));
        }

        internal ITextElement GetNeighborGroupsText()
        {
            return WaitCreateElement<ITextElement>(Locate.ByAutomationId("SearchNeighborGroups", ReferenceType.Relative));
        }
    }
}
