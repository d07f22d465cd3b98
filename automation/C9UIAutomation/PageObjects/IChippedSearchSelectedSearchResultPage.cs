/*
 * A chosen search chip, identified by its TileName, that can be removed.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IChippedSearchSelectedSearchResultPage : IPageBase
    {
        string TileName { get; }
        void Remove();
    }
}
