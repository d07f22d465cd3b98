/*
 * An optional capability for a search result with an open button; CanOpen reports whether Open
 * applies.
 */
namespace C9UIAutomation.PageObjects
{
    public interface IGlobalSearchResultHasOpenButton
    {
        bool CanOpen { get; }
        void Open();
    }
}
