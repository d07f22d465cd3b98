// Stands in for C9UIAutomation.PageObjects.HistoryPages.IHistoryCallForwardRowPage, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.PageObjects.HistoryPages
{
    public interface IHistoryCallForwardRowPage
    {
        string Line { get; }
    }
}
