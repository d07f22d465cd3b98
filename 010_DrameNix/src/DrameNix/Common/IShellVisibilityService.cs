/*
 * Declares how the shell window's visibility and lifecycle are driven. It covers login and logoff
 * hooks, activation, separate sizing for the login page and the shell, closing, and whether
 * notifications show as balloons or toasts. ExitApplicationAsync is its only asynchronous member.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace DrameNix.Common
{
    public interface IShellVisibilityService
    {
        bool IsShellVisible { get; set; }
        void OnLoginCompleted();
        void OnLogOff();
        Task ExitApplicationAsync(QuabeVia.Components.Authentication.LoginServices.ExitFrom exitLocation);
        void OpenCurrentWindow();
        void SetShellWindowVisible();
        void OnSizeChanged();
        void OnBalloonMessageMouseDown();
        /// <summary>
        /// Receives CancelEventArgs, so an implementation can stop the close by setting Cancel.
        /// </summary>
        void OnClosing(CancelEventArgs e);
        void ActivateShellWindow();
        bool CanDisplayNotificationBalloon(bool allowPopUp);
        bool DisplayToastForNotification();
        void OnActivated(EventArgs eventArgs);
        void LaunchTrader();
        bool UserLogout { get; set; }
        void InitShellWindowSize();
        void InitLoginPageWindowSize();
        void SetRootShellVisibility(bool isShellVisible);
    }
}
