using DalbeDex.Common.Components.Services.ExtensionServices;
using QuabeVia.Components.ExtensionAppearances;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuabeVia.Components.CallHistory
{
    public interface ICallHistoryViewModel : ISelectableViewModel
    {
        /// <summary>
        /// Provided for old tests that do not have a view. This just mimics logging off for real.
        /// </summary>
        void OnLogOff();

        /// <summary>
        /// This is here for VDI mode to refresh the extensions status after the dependency init.
        /// It has situations where the extensions statuses are not retrieved after logging in 
        /// via VDI mode.
        /// </summary>
        Task LoadExtensionDivertStatusesAsync();

        /// <summary>
        /// Settable, so the owner can supply the close action.
        /// </summary>
        ICommand CloseCommand { get; set; }

        ICommand RedialCommand { get; }

        ICommand SetDivertCommand { get; }
        ICommand SetAllDivertCommand { get; }

        ICommand SetCdtDivertCommand { get; }
        ICommand SetAllCdtDivertCommand { get; }
        ICommand SetCdtDivertTargetCommand { get; }

        ICommand ResetFilterCommand { get; }

        /// <summary>
        /// Selects which of the three tabs is shown.
        /// </summary>
        CallHistoryTab VisibleTab { get; set; }

        /// <summary>
        /// Count of missed calls shown to the user.
        /// </summary>
        int NoOfMissedCalls { get; set; }
        
        /// <summary>
        /// Gets or sets the extension service.
        /// </summary>
        /// <value>
        /// The extension service.
        /// </value>
        IExtensionService ExtensionService { get; set; }

        /// <summary>
        /// Gets the speed dial extension manager factory.
        /// </summary>
        /// <value>
        /// The speed dial extension manager factory.
        /// </value>
        ISpeedDialExtensionManagerFactory SpeedDialExtensionManagerFactory { get; }

        /// <summary>
        /// Gets or sets the state of set all divert.
        /// </summary>
        /// <value>
        /// The state of the set all divert.
        /// </value>
        bool AllExtensionsDiverting { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [set all divert enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [set all divert enabled]; otherwise, <c>false</c>.
        /// </value>
        bool AnyExtensionsDivertible { get; set; }

        /// <summary>
        /// Gets or sets the state of set all divert.
        /// </summary>
        /// <value>
        /// The state of the set all divert.
        /// </value>
        bool AllCdtExtensionsDiverting { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [set all divert enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [set all divert enabled]; otherwise, <c>false</c>.
        /// </value>
        bool AnyCdtExtensionsDivertible { get; set; }

        /// <summary>
        /// Gets or sets the selected items.
        /// </summary>
        /// <value>
        /// The selected items.
        /// </value>
        ObservableCollection<string> SelectedItems { get; set; }

        /// <summary>
        /// Controls whether the extension filter box is shown.
        /// </summary>
        bool ShowExtensionFilterBox { get; set; }
    }
}
