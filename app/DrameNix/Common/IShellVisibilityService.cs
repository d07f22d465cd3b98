/*
 * Declares the contract for showing, hiding, sizing and closing the shell window. Alongside it are
 * the balloon close actions and the OnMinMaxWidthUpdate delegate used by
 * IApplicationSizeService.OnSizeChanged. OnClosing takes CancelEventArgs, so an implementation can
 * set Cancel to keep the window open. Exit comes in two async overloads, one of which takes the
 * exit location.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace DrameNix.Common{
    public enum LogOffBalloonCloseAction{
        Close,
        Ok,
        Extend
    }

    /// <summary>
    /// ratioChanging is optional, so an invoker may pass only size, minWidth and minHeight, and
    /// handlers then see false.
    /// </summary>
    public delegate void OnMinMaxWidthUpdate(Size size, double minWidth, double minHeight, bool ratioChanging = false);

    public interface IShellVisibilityService{
        void SetShell(Window shellWindow);

        IApplicationSizeService ApplicationSizeService { get; }

        bool IsShellVisible { get; set; }

        Window ShellWindow { get; }

        void OnLoginCompleted();

        void OnLogOff();

        Task ExitApplicationAsync();

        Task ExitApplicationAsync(QuabeVia.Components.Authentication.LoginServices.ExitFrom exitLocation);

        void OpenCurrentWindow();

        void SetShellWindowVisible();

        void OnSizeChanged();

        void OnBalloonMessageMouseDown();

        void OnClosing(CancelEventArgs e);

        void ActivateShellWindow();

        bool CanDisplayNotificationBalloon(bool allowPopUp);

        bool DisplayToastForNotification();

        void OnActivated(System.EventArgs eventArgs);

        void LaunchTrader();

        bool UserLogout { get; set; }

        void InitShellWindowSize();

        void InitLoginPageWindowSize();

        void SetRootShellVisibility(bool isShellVisible);
    }
}
