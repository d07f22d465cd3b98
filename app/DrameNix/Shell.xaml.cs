/*
 * Main window code-behind that connects Prism event-aggregator messages to the UI: it places
 * resolved child windows in the overlay, shows modal dialogs and publishes their outcome, reflects
 * microphone state on the taskbar and closes the virtual keyboard. Visibility, activation,
 * resizing and closing are passed on to the view model's ShellVisibilityService, which is given
 * this window in the constructor. Visibility and activation changes are logged as KPI lines, and
 * size changes are throttled through a Subject before they are logged. Once the native window
 * handle exists, touch support and USB notifications are set up, and the startup sequence is
 * queued on the dispatcher: VDI check, cloud hub start, device registration, login initialisation
 * and navigation.
 */
namespace DrameNix;

using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shell;
using System.Windows.Threading;

using C9CloudHub.Contracts.Services;

using C9Logging.Contracts;

using DrameNix.Common;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.Wpf.TouchSupport;

using QuabeVia;
using QuabeVia.Components.Authentication;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Authentication.SplashScreen;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.ExtensionAppearances;

using C9UsbLibrary.Universal;

using MahApps.Metro.Controls;
using MahApps.Metro.SimpleChildWindow;
using Prism.Events;
using Prism.Ioc;

/// <summary>
///     Interaction logic for Shell.xaml
/// </summary>
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
public partial class Shell : MetroWindow
{
    /// <summary>
    /// Only loads the XAML; the injected constructor chains to it, so InitializeComponent runs
    /// before any field is assigned or event subscribed.
    /// </summary>
    public Shell()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Two IContainerProvider arguments are stored separately: componentContext resolves child
    /// windows, and container is handed to message dialogs.
    /// </summary>
    public Shell(ILogService logService,
        IShellViewModel shellViewModel,
        IContainerProvider componentContext,
        IEventAggregator eventAggregator,
        IUserPreferenceCacheService userPreferenceCacheService,
        ISpeedDialExtensionManagerFactory speedDialExtensionManager,
        ITraderDialPadService traderDialPadService,
        ICloudHubService cloudHubService,
        ILoginManager loginManager,
        ILoginDependencySetupService loginDependencySetupService,
        IMainViewModel mainViewModel,
        IApplicationParameters applicationParameters,
        ISplashScreenManager splashScreenManager,
        IUIClickModeService clickModeService,
        IContainerProvider container) : this()
    {
        this._logService = logService;
        this._containerProvider = componentContext;
        this._eventAggregator = eventAggregator;
        this._userPreferenceCacheService = userPreferenceCacheService;
        this._cloudHubService = cloudHubService;
        this._loginManager = loginManager;
        this._loginDependencySetupService = loginDependencySetupService;
        this._mainViewModel = mainViewModel;
        this._splashScreenManager = splashScreenManager;
        this._shellViewModel = shellViewModel;
        this._clickModeService = clickModeService;
        this._container = container;
        // No ThreadOption is given here, so Prism delivers this event on the publisher's thread,
        // while the subscriptions below are marshalled to the UI thread.
        this._eventAggregator.GetEvent<OpenChildWindow>().Subscribe(this.OnOpenChildWindow);
        this._eventAggregator.GetEvent<ShowDialog>().Subscribe(this.OnShowDialog, ThreadOption.UIThread);
        this._eventAggregator.GetEvent<MicrophoneStateChanged>().Subscribe(this.OnMicrophoneStateChanged, ThreadOption.UIThread);
        this._eventAggregator.GetEvent<CloseVirtualKeyboardEvent>().Subscribe(TouchSupportShell.TryCloseVirtualKeyboard, ThreadOption.UIThread);
        this.DataContext = shellViewModel;

        // Captures the dispatcher of the constructing thread; OnSourceInitialized later queues the
        // startup sequence on it.
        this._dispatcher = Dispatcher.CurrentDispatcher;

        this.IsVisibleChanged += this.OnMoveToTray;
        this.Activated += this.OnMoveToForeground;
        this.Deactivated += this.OnMoveToBackground;
        this.SizeChanged += this.OnSizeChanged;
        // Throttle emits a pair only after 5 seconds with no further size change, so a drag-resize
        // that raises dozens of SizeChanged events produces a single KPI line with the last pair.
        this._logWindowSizeChange.Throttle(TimeSpan.FromMilliseconds(5000))
            .Subscribe(x => this._logService.Kpi($"PreviousSize={x.previousSize}, NewSize={x.newSize}"));
        ((ShellVisibilityService)shellViewModel.ShellVisibilityService).SetShell(this);
        // The window starts visible unless the startup parameters ask for it to be hidden.
        shellViewModel.ShellVisibilityService.SetRootShellVisibility(!applicationParameters.HideUiOnStartup);
    }

    private void OnMicrophoneStateChanged(bool isSpeakerMicActive)
    {
        // An indeterminate progress state animates the taskbar button while the speaker microphone
        // is active; None clears it.
        TaskbarItemInfo.ProgressState = isSpeakerMicActive ? TaskbarItemProgressState.Indeterminate : TaskbarItemProgressState.None;
    }

    public void OnLogOff() { }

    private void OnMoveToTray(object sender, DependencyPropertyChangedEventArgs e)
    {
        // NewValue carries the new IsVisible value, so false means the window has been hidden to
        // the tray.
        if ((bool)e.NewValue)
        {
            this._logService.Kpi("Window is visible on desktop.");
        }
        else
        {
            this._logService.Kpi("Window is moved to tray.");
        }
    }

    private void OnMoveToForeground(object? sender, EventArgs e)
    {
        this._logService.Kpi("Window is on foreground.");
    }

    private void OnMoveToBackground(object? sender, EventArgs e)
    {
        this._logService.Kpi("Window is on background.");
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        this._shellViewModel.ShellVisibilityService.OnSizeChanged();
        this._logWindowSizeChange.OnNext((e.PreviousSize, e.NewSize));
    }

    private void OnOpenChildWindow(Type? childWindowType)
    {
        // Returns silently when the resolved object is not a ChildWindow, so nothing in the
        // overlay changes.
        if (this._containerProvider.Resolve(childWindowType) is not ChildWindow childWindow)
        {
            return;
        }

        // The view model may be null; in that case ChildViewModel is still set, to null.
        var vm = childWindow.DataContext as IChildWindowViewModel;
        if (vm != null)
        {
            vm.IsOpen = true;
        }

        if (childWindow.DataContext is IHasDoneButtonViewModel childViewModelWithConfirmButton)
        {
            childViewModelWithConfirmButton.IsDoneBtnEnabled = true;
        }

        // Clearing first keeps at most one child window in the overlay; a new request replaces the
        // old one.
        this.Overlay.Children.Clear();
        this.Overlay.Children.Add(childWindow);
        this._shellViewModel.ChildViewModel = vm;
    }

    private void OnShowDialog(DialogInfo dialogInfo)
    {
        // The dialog is owned by this window; a null result from ShowDialogWithInfo counts as
        // false before ShowDialogClosed is published with the same DialogInfo.
        var dialog = new C9MessageDialog(this._container) { Owner = this };
        bool? result = dialog.ShowDialogWithInfo(dialogInfo.Title, dialogInfo.Message, dialogInfo.Type, dialogInfo.CountDown, dialogInfo.CountDownSeconds, dialogInfo.CancellationToken);
        dialogInfo.Status = result ?? false;
        this._eventAggregator.GetEvent<ShowDialogClosed>().Publish(dialogInfo);
    }

    /// <summary>
    /// Runs once the Win32 handle exists, which HwndSource, touch setup and both USB registrations
    /// need.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        var hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
        if (hwndSource == null)
        {
            return;
        }

        this._windowHandle = hwndSource.Handle;
        TouchSupportShell.Initialize(hwndSource);
        this.PreviewMouseMove += TouchSupportShell.OnMouseMoveRestoreCursor;

        // BeginInvoke returns at once, so the USB registration below runs before this queued
        // lambda; inside it only the VDI check is awaited, and InitAsync is started without
        // waiting for it.
        this._dispatcher.BeginInvoke(async () =>
        {
            await this._splashScreenManager.CheckVdiMode();
            this._cloudHubService.InitAsync();
            this._cloudHubService.CloudHubDeviceController.RegisterUsbDeviceNotification(this._windowHandle);
            this._loginManager.Initialize(string.Empty, true);
            this._loginDependencySetupService.Navigate();
        });

        UsbNotification.RegisterUsbDeviceNotification(this._windowHandle);
    }

    protected override void OnActivated(EventArgs e)
    {
        base.OnActivated(e);
        this._shellViewModel.ShellVisibilityService.OnActivated(e);
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        this._clickModeService.ChangeMode(UIClickMode.Normal);
        this._shellViewModel.ShellVisibilityService.OnClosing(e);
    }

    /// <summary>
    /// Parses a device interface path such as "\\?\USB#VID_1234&amp;PID_5678#serial#{guid}": the
    /// first segment after "?\" must be USB, and the next segment splits on '&amp;' into VID_1234
    /// and PID_5678, whose first four characters are removed and the rest read as hex, giving
    /// 0x1234 = 4660 and 0x5678 = 22136.
    /// </summary>
    private static DeviceInfo GetDeviceInfo(DEV_BROADCAST_DEVICEINTERFACE dvi, bool isAdded)
    {
        string[] splitNames = dvi.dbcc_name.Split('#');
        if (splitNames.Length >= 3)
        {
            // If "?\" is absent, IndexOf returns -1 and the substring starts at index 1.
            if (splitNames[0].Substring(splitNames[0].IndexOf("?\\", StringComparison.Ordinal) + 2)
                .Equals("USB", StringComparison.InvariantCultureIgnoreCase))
            {
                string[] splitParams = splitNames[1].Split('&');
                if (splitParams.Length >= 2)
                {
                    string vendorId = splitParams[0].Remove(0, 4);
                    string productId = splitParams[1].Remove(0, 4);
                    return new DeviceInfo(Convert.ToInt32(vendorId, 16), Convert.ToInt32(productId, 16), isAdded);
                }
            }
        }

        // Any path that does not parse gives vendor and product 0 and isAdded true, whatever
        // isAdded was passed in.
        return new DeviceInfo(0, 0, true);
    }

    private void OnKeyDown(object sender, KeyEventArgs e)
    {
        // All three of Alt, Control and Shift must be held; other modifiers are not checked.
        if ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift)) ==
            (ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift)
           )
        {
            var key = Convert.ToInt32(e.Key);
            // Range(44, 69) covers key values 44 to 112 inclusive; the published signal is key
            // minus 43, so 44 becomes 1 and 112 becomes 69.
            if (Enumerable.Range(44, 69).Contains(key))
            {
                this._eventAggregator.GetEvent<ButtonBoardSignal>().Publish(key - 43);
            }

        }
    }

    private void MyNotifyIcon_OnTrayMouseDoubleClick(object sender, RoutedEventArgs routedEventArgs)
    {
        this._shellViewModel.ShellVisibilityService.SetShellWindowVisible();
    }

    /// <summary>
    /// Only the first call blocks hit testing for one second; every later call just focuses the
    /// window.
    /// </summary>
    public void SupressUserClickWhenStarting()
    {
        if (this._isStartUp)
        {
            this._isStartUp = false;
            this.IsHitTestVisible = false;

            Task.Delay(1000).ContinueWith(_ =>
            {
                // ContinueWith runs on a thread-pool thread, so the property is set back through
                // the window's Dispatcher.
                this.Dispatcher.BeginInvoke(() => { this.IsHitTestVisible = true; });
            });
        }
        else
        {
            this.Focus();
        }
    }

    /// <summary>
    /// Any click routed to this handler returns the click mode to Normal.
    /// </summary>
    private void MissedClickHandler(object sender, MouseButtonEventArgs e)
    {

        this._clickModeService.ChangeMode(UIClickMode.Normal);
    }

    private readonly ILogService _logService;

    private readonly ICloudHubService _cloudHubService;

    private readonly IContainerProvider _containerProvider;
    private readonly IEventAggregator _eventAggregator;

    private readonly IUserPreferenceCacheService _userPreferenceCacheService;
    private readonly ILoginManager _loginManager;
    private readonly ILoginDependencySetupService _loginDependencySetupService;

    /// <summary>
    /// Saved in OnSourceInitialized for the cloud hub device controller's USB registration.
    /// </summary>
    private nint _windowHandle;

    private readonly IShellViewModel _shellViewModel;
    private readonly IMainViewModel _mainViewModel;
    /// <summary>
    /// True until the first SupressUserClickWhenStarting call, which clears it for good.
    /// </summary>
    private bool _isStartUp = true;
    private Dispatcher _dispatcher;
    private readonly ISplashScreenManager _splashScreenManager;
    private readonly IUIClickModeService _clickModeService;

    /// <summary>
    /// Fed by OnSizeChanged with each previous and new size pair; the constructor's throttled
    /// subscription logs them.
    /// </summary>
    private readonly Subject<(Size previousSize, Size newSize)> _logWindowSizeChange = new();

    private readonly IContainerProvider _container;
}
