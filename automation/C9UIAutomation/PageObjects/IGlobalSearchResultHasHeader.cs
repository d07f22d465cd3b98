/*
 * An optional capability for a search result that carries a header string.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IGlobalSearchResultHasHeader
    {
        string Header { get; }
    }
}
