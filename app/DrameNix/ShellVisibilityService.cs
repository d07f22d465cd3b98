// Stands in for ShellVisibilityService, which no part holds: the shell window's visibility, size and
// exit behind IShellVisibilityService, written from its callers (Shell, ShellViewModel and the users of
// the interface).
namespace DrameNix;

using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

using C9Logging.Contracts;

using DrameNix.Common;

using QuabeVia.Components.Authentication.LoginServices;

using Prism.Ioc;

public class ShellVisibilityService : IShellVisibilityService
{
    private readonly ILogService _logService;
    private readonly Lazy<ILoginManager> _loginManager;
    private bool _isShellVisible;
    private bool _isExiting;

    public ShellVisibilityService(ILogService logService, IApplicationSizeService applicationSizeService, IContainerProvider containerProvider)
    {
        this._logService = logService;
        this.ApplicationSizeService = applicationSizeService;
        // The login manager needs the shell's services, so it is resolved on the first exit.
        this._loginManager = new Lazy<ILoginManager>(() => containerProvider.Resolve<ILoginManager>());
    }

    public IApplicationSizeService ApplicationSizeService { get; }

    public Window ShellWindow { get; private set; }

    public bool UserLogout { get; set; }

    /// <summary>
    ///     Shows or hides the shell window (hidden, it lives in the tray).
    /// </summary>
    public bool IsShellVisible
    {
        get => this._isShellVisible;
        set
        {
            this._isShellVisible = value;
            if (this.ShellWindow == null)
                return;
            if (value)
                this.ShellWindow.Show();
            else
                this.ShellWindow.Hide();
        }
    }

    public void SetShell(Window shellWindow)
    {
        this.ShellWindow = shellWindow;
    }

    public void SetRootShellVisibility(bool isShellVisible)
    {
        this.IsShellVisible = isShellVisible;
    }

    public void SetShellWindowVisible()
    {
        this.IsShellVisible = true;
        if (this.ShellWindow.WindowState == WindowState.Minimized)
            this.ShellWindow.WindowState = WindowState.Normal;
        this.ActivateShellWindow();
    }

    public void OpenCurrentWindow() => this.SetShellWindowVisible();

    public void OnBalloonMessageMouseDown() => this.SetShellWindowVisible();

    public void LaunchTrader() => this.SetShellWindowVisible();

    public void ActivateShellWindow()
    {
        this.ShellWindow?.Activate();
    }

    public void OnActivated(EventArgs eventArgs)
    {
        this._isShellVisible = true;
    }

    public void OnLoginCompleted() => this.InitShellWindowSize();

    public void OnLogOff()
    {
        this.ApplicationSizeService.LogOff();
        this.InitLoginPageWindowSize();
    }

    /// <summary>
    ///     The trader's window takes back the size it had before the login page (its own the first
    ///     time), which the size calculator keeps at least at its minimum, setting the pages that fit.
    /// </summary>
    public void InitShellWindowSize()
    {
        if (this.ShellWindow == null)
            return;
        this.ShellWindow.SizeToContent = SizeToContent.Manual;
        var remembered = this.ApplicationSizeService.ApplicationRememberedWidth > 0 && this.ApplicationSizeService.ApplicationRememberedHeight > 0;
        var size = this.ApplicationSizeService.Initialise(
            remembered ? this.ApplicationSizeService.ApplicationRememberedWidth : this.ShellWindow.ActualWidth,
            remembered ? this.ApplicationSizeService.ApplicationRememberedHeight : this.ShellWindow.ActualHeight,
            this.ApplicationSizeService.SelectedRatio);
        if (size.Width > 0 && size.Height > 0)
        {
            this.ShellWindow.Width = size.Width;
            this.ShellWindow.Height = size.Height;
        }
    }

    /// <summary>
    ///     The trader's size is remembered, and the window fits the login page.
    /// </summary>
    public void InitLoginPageWindowSize()
    {
        if (this.ShellWindow == null)
            return;
        if (this.ShellWindow.ActualWidth > 0 && this.ShellWindow.ActualHeight > 0)
        {
            this.ApplicationSizeService.ApplicationRememberedWidth = this.ShellWindow.ActualWidth;
            this.ApplicationSizeService.ApplicationRememberedHeight = this.ShellWindow.ActualHeight;
        }

        this.ShellWindow.SizeToContent = SizeToContent.WidthAndHeight;
    }

    public void OnSizeChanged()
    {
        this.ApplicationSizeService.OnApplicationSizeChanging(this.ShellWindow.ActualWidth, this.ShellWindow.ActualHeight, this.ShellWindow.WindowState == WindowState.Maximized);
    }

    /// <summary>
    ///     Closing the window moves it to the tray; only an exit closes it.
    /// </summary>
    public void OnClosing(CancelEventArgs e)
    {
        if (this._isExiting)
            return;
        e.Cancel = true;
        this.IsShellVisible = false;
    }

    /// <summary>
    ///     Toasts stand in for the window while it is hidden, minimized or behind another window.
    /// </summary>
    public bool DisplayToastForNotification()
    {
        return this.ShellWindow == null || !this.IsShellVisible || this.ShellWindow.WindowState == WindowState.Minimized || !this.ShellWindow.IsActive;
    }

    public bool CanDisplayNotificationBalloon(bool allowPopUp)
    {
        return allowPopUp && this.DisplayToastForNotification();
    }

    public Task ExitApplicationAsync() => this.ExitApplicationAsync(ExitFrom.Other);

    /// <summary>
    ///     Logs off (from the server too when the user asked for it), then shuts the application down.
    /// </summary>
    public async Task ExitApplicationAsync(ExitFrom exitLocation)
    {
        this._logService.Info($"Exiting the application, asked from {exitLocation}, user logout {this.UserLogout}.");
        this._isExiting = true;
        await this._loginManager.Value.DoLogout("Exit application", isShutdown: true, logoutRest: this.UserLogout);
        Application.Current?.Shutdown();
    }
}
