// Stands in for C9UIAutomation.PageObjects.HistoryPages.IHistorySearchRowPage, which the parts name but do not hold: written from its implementers and callers.
using System;
namespace C9UIAutomation.PageObjects.HistoryPages
{
    public interface IHistorySearchRowPage
    {
        Guid AutomationId { get; }
        string ButtonLabel { get; }
        IHistorySearchRowPageCache Cache();
        string StartTime { get; }
    }
}
