/*
 * Child-window view model contract for a log viewer. It has six boolean level filters from trace
 * to fatal, the ILogHistoryService it reads, and clear, close and hide commands. The remaining
 * commands open further tool windows.
 */
namespace QuabeVia.Components.ErrorHandling
{
    using System.ComponentModel;
    using System.Windows.Input;

    using C9Logging.Contracts;

    using DrameNix.Common.Components.Core;

    public interface ILogMonitorViewModel : INotifyPropertyChanged, IChildWindowViewModel
    {
        /// <summary>
        /// Each level has its own flag with a setter, so any mix of the six levels can be selected.
        /// </summary>
        bool DisplayTrace { get; set; }

        bool DisplayDebug { get; set; }

        bool DisplayInfo { get; set; }

        bool DisplayWarn { get; set; }

        bool DisplayError { get; set; }

        bool DisplayFatal { get; set; }

        ILogHistoryService LogHistory { get; }

        ICommand ClearCommand { get; }

        ICommand CloseCommand { get; }

        ICommand HideCommand { get; }

        ICommand OpenVirtualButtonBoardCommand { get; }

        ICommand OpenCloudHubCommand { get; }

        ICommand OpenVirtualCtiRemoteControlCommand { get; }

        ICommand OpenSocketObjectMonitorCommand { get; }

        ICommand OpenPathViewerCommand { get; }

        ICommand OpenTraderMonitorCommand { get; }
    }
}
