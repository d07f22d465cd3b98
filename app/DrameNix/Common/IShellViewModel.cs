/*
 * Declares the main shell view model. It exposes flyout and toast state, status indicators such as
 * signal strength, volume and resource use, and commands for relogin, logout, diagnostics and
 * updates. It also gives access to the size, visibility, pagination-edit and update services.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using DrameNix.Common.Components.AutoUpdate;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Pagination;
using C9CloudHub.Contracts.Services;
using C9Theme;

namespace DrameNix.Common
{
    public interface IShellViewModel
    {
        string BottomFlyoutHeader { get; set; }
        IEnvironmentService EnvironmentService { get; }
        string Icon { get; }
        bool IsBottomFlyoutOpen { get; set; }
        bool IsError { get; set; }
        bool IsRightFlyoutOpen { get; set; }
        bool IsWarning { get; set; }
        bool IsWireAvailable { get; set; }
        int MasterVolume { get; set; }
        ICommand MouseDownCommand { get; set; }
        ICommand OpenDiagnoseViewCommand { get; }
        IApplicationSizeService ApplicationSizeService { get; }
        ICommand ReloginCommand { get; }
        ICommand LogoutCommand { get; }
        bool OpenToast { get; set; }
        int ResourceUtilize { get; set; }
        string RightFlyoutHeader { get; set; }
        double SignalStrength { get; set; }
        string SystemStatus { get; set; }
        string Title { get; }
        bool IsLoginCompleted { get; }
        ObservableCollection<IToast> Toasts { get; set; }
        ICommand UpdateApplicationCommand { get; set;}
        IUpdateService UpdateService { get; set; }
        IShellVisibilityService ShellVisibilityService { get; }
        IPaginationLayoutEditService PaginationLayoutEditService { get; }
        ICloudHubUpgradeTracker CloudHubUpgradeTracker { get; }
        /// <summary>
        /// A plain method: the interface does not extend IDisposable, so a using statement on an
        /// IShellViewModel reference will not call it.
        /// </summary>
        void Dispose();
        void OnLogOff();
        IChildWindowViewModel ChildViewModel { get; set; }
    }
}
