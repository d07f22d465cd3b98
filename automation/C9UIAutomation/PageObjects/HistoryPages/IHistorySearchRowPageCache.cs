// Stands in for C9UIAutomation.PageObjects.HistoryPages.IHistorySearchRowPageCache, which the parts name but do not hold: written from its implementers and callers.
using System;
namespace C9UIAutomation.PageObjects.HistoryPages
{
    public interface IHistorySearchRowPageCache
    {
        Guid AutomationId { get; }
    }
}
