/*
 * Contract for a disposable service that starts, watches and stops a VDI audio connection. It
 * exposes the current lifecycle state, the error text to show, and a command plus flag for
 * dismissing that text, along with the states the connection moves through.
 */
using System;
using System.Windows.Input;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;

namespace MineTra.Components.Gateway
{
    public interface IVdiWfhService : IDisposable
    {
        bool Logon();
        void Logoff();
        bool OnEstablishConnection();
        bool OnConnectionLost();
        void CloudhubWrongSessionWarning(IUserPreferenceCacheService userPreferenceCacheService, INotificationService notificationService);
        VdiWfhState ServiceState { get; }
        string VdiServiceError { get; }
        bool ErrorMessageIgnored { get; set; }
        ICommand DismissMessageCommand { get; }
    }

    /// <summary>
    /// In VdiWfhService, Reconnecting is entered on each reported loss and ReconnectingStage2 only
    /// after more than six losses in a row.
    /// </summary>
    public enum VdiWfhState
    {
        None,
        Initiating,
        Connected,
        Reconnecting,
        ReconnectingStage2
    }
}
