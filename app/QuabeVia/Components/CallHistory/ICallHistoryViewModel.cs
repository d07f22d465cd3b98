/*
 * View model contract for the call history area, whose visible tab is one of call history, call
 * forwarding or CDT call forwarding. Forwarding is set per extension or for all extensions through
 * divert commands, and aggregate flags report whether every extension diverts and whether any can.
 * Divert statuses load asynchronously, and OnLogOff is the hook that
 * LogonLogoffServiceApi.LogOffView calls.
 */
using System.Windows.Input;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using QuabeVia.Components.ExtensionAppearances;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace QuabeVia.Components.CallHistory
{
    /// <summary>
    /// Values that VisibleTab can take; each one selects one of the three panes.
    /// </summary>
    public enum CallHistoryTab
    {
        CallHistory,
        CallForwarding,
        CdtCallForwarding
    }

    public interface ICallHistoryViewModel : ISelectableViewModel
    {
        void OnLogOff();

        Task LoadExtensionDivertStatusesAsync();
        ICommand CloseCommand { get; set; }
        ICommand RedialCommand { get; }
        ICommand SetDivertCommand { get; }
        ICommand SetAllDivertCommand { get; }

        ICommand SetCdtDivertCommand { get; }
        ICommand SetAllCdtDivertCommand { get; }
        ICommand SetCdtDivertTargetCommand { get; }
        ICommand ResetFilterCommand { get; }
        CallHistoryTab VisibleTab { get; set; }
        int NoOfMissedCalls { get; set; }
        IExtensionService ExtensionService { get; set; }
        ISpeedDialExtensionManagerFactory SpeedDialExtensionManagerFactory { get; }
        bool AllExtensionsDiverting { get; set; }
        bool AnyExtensionsDivertible { get; set; }
        bool AllCdtExtensionsDiverting { get; set; }
        bool AnyCdtExtensionsDivertible { get; set; }
        ObservableCollection<string> SelectedItems { get; set; }

        bool ShowExtensionFilterBox { get; set; }
    }
}
