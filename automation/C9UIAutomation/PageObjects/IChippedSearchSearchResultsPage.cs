/*
 * One result tile in a chipped search, with its name, enabled and header flags, and Select.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IChippedSearchSearchResultsPage : IPageBase
    {
        string TileName { get; }
        bool IsEnabled { get; }
        void Select();
        bool IsHeader { get; }
    }
}
