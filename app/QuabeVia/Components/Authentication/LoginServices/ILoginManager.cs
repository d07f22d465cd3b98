/*
 * Declares the login manager on top of ILoginHelper. It covers initialization, login, re-login and
 * logout as tasks, the strategy in use and the kind of login in effect, a wait time,
 * forgot-password and quit commands, and flags for gateway or VDI disconnects. Initialize and
 * DoLogin default to an empty message with retry allowed, and DoLogout returns a LogOffResult.
 */
using DrameNix.Common.Authentication;
using DrameNix.Common.Models;
using QuabeVia.Components.Authentication.LoginServices.LogoffSteps;
using QuabeVia.Components.Authentication.LoginServices.Strategy;
using Prism.Commands;
using System;
using System.Threading.Tasks;

namespace QuabeVia.Components.Authentication.LoginServices
{
    public interface ILoginManager : ILoginHelper
    {
        Task Initialize(string message = "", bool allowRetry = true);
        TimeSpan LoginWaitTime { get; set; }

        DelegateCommand ForgotPasswordCommand { get; }
        DelegateCommand QuitCommand { get; }

        Task DoLogin(string message = "", bool allowRetry = true);
        Task DoRelogin(string message);
        ILoginStrategy LoginStrategy { get; set; }
        InitializedLoginState LoginType { get; }
        bool IsLoginExternal { get; }

        bool HighlightForgotPassword { get; set; }
        bool IsGatewayDisconnect { get; set; }
        bool IsVDIDisconnect { get; set; }
        Task<LogOffResult> DoLogout(string message, bool tryCancel = false, bool clearMessage = false, bool isShutdown = false, bool logoutRest = true);
        bool IsLoggingOut();
    }
}
