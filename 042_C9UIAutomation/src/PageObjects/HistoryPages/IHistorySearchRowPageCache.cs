// Stands in for C9UIAutomation.PageObjects.HistoryPages.IHistorySearchRowPageCache, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.PageObjects.HistoryPages
{
    public interface IHistorySearchRowPageCache
    {
    }
}
