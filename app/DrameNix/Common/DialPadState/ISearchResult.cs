/*
 * Search hit with a sort priority, a header and a selectable flag.
 */
namespace DrameNix.Common.DialPadState
{
    public interface ISearchResult
    {
        int SortPriority { get; }
        string ResultHeader { get; }
        bool IsSelectable { get; }
    }
}
