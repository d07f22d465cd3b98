/*
 * An optional capability for a search result that carries a footer string.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IGlobalSearchResultHasFooter
    {
        string Footer { get; }
    }
}
