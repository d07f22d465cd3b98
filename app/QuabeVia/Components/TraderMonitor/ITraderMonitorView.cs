// Stands in for ITraderMonitorView and ITraderMonitorViewModel, which no part holds: the trader
// monitor's window and view model as they are registered and injected.
namespace QuabeVia.Components.TraderMonitor
{
    public interface ITraderMonitorView
    {
    }

    public interface ITraderMonitorViewModel
    {
        TraderItemEntry SelectedEntry { get; set; }
    }
}
