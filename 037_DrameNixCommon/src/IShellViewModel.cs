/*
 * Declares the shell view model's contract. It covers window-level state such as flyout open flags
 * and headers, error, warning and relogin flags, volume, signal strength and status text, and the
 * toast collection. It also includes commands for relogin, logout, diagnostics and updates. The
 * services the shell relies on are exposed as members: environment, application sizing, shell
 * visibility, pagination editing, cloud hub upgrade tracking and version management. Dispose is a
 * plain member rather than IDisposable, so a using statement on this interface type does not
 * compile.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.Squirrel;
using DrameNix.Common.Components.Telemetry;
using DrameNix.Common.CloudHub;
using C9Theme;

namespace DrameNix.Common{
    public interface IShellViewModel{
        string BottomFlyoutHeader { get; set; }

        IEnvironmentService EnvironmentService { get; }

        string Icon { get; }

        bool IsBottomFlyoutOpen { get; set; }

        bool IsError { get; set; }

        bool IsRightFlyoutOpen { get; set; }

        bool IsWarning { get; set; }

        bool IsWireAvailable { get; set; }

        bool IsReloginRequired { get; set; }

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

        string Title { get; set; }

        bool IsLoginCompleted { get; }

        ObservableCollection<IToast> Toasts { get; set; }

        ICommand UpdateApplicationCommand { get; set; }

        IVersionManager VersionManager { get; set; }

        IShellVisibilityService ShellVisibilityService { get; }

        IPaginationLayoutEditService PaginationLayoutEditService { get; }

        ICloudHubUpgradeTracker CloudHubUpgradeTracker { get; }

        void Dispose();

        void OnLogOff();

        IChildWindowViewModel ChildViewModel { get; set; }
    }
}
