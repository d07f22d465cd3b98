// Stands in for C9UIAutomation.PageObjects.HistoryPages.IHistoryCallForwardPage, which the parts name but do not hold: written from its implementers and callers.
namespace C9UIAutomation.PageObjects.HistoryPages
{
    public interface IHistoryCallForwardPage
    {
    }
}
