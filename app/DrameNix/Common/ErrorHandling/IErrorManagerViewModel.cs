/*
 * View model contract for the error window. It exposes the error manager plus commands for
 * closing, hiding and opening three other tools.
 */
using System.ComponentModel;
using System.Windows.Input;
using DrameNix.Common.Components.Core;

namespace DrameNix.Common.ErrorHandling
{
    public interface IErrorManagerViewModel : INotifyPropertyChanged, IChildWindowViewModel
    {
        IErrorManager ErrorManager { get; }
        ICommand CloseCommand { get; }
        ICommand HideCommand { get; }
        ICommand OpenVirtualButtonBoardCommand { get; }
        ICommand OpenCloudHubCommand { get; }
        ICommand OpenVirtualCtiRemoteControlCommand { get; }
    }
}
