// Stands in for C9UIAutomation.PageObjects.HistoryPages.IHistoryCallForwardRowPage, which the parts name but do not hold: written from its implementers and callers.
using C9UIAutomation.Elements;
using System;
namespace C9UIAutomation.PageObjects.HistoryPages
{
    public interface IHistoryCallForwardRowPage
    {
        string Line { get; }
    }
}
