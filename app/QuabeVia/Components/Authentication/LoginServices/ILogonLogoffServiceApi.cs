/*
 * Declares the UI-side operations that the login and log-off steps call into. These include an
 * SP-initiated login step that receives its logger, settings, connection, task factory, container
 * and state publisher as arguments, along with browser and view control and enhanced-directory
 * setup and teardown. Further operations cover log-on and log-off per service and per view,
 * version management, auto-start, pending connections, and awaiting the main view's log-off, the
 * compliance view and exit. The enums name the services, views and auto-start kinds these calls
 * act on.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using QuabeVia.Components.Authentication.LoginServices.Context;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using QuabeVia.Components.Authentication.LoginServices.LogoffSteps;
using Prism.Ioc;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuabeVia.Components.Authentication.LoginServices
{
    public interface ILogonLogoffServiceApi
    {
        Task<LoginStepResult<string>> SpInitiatedLoginStep(InitializedLoginState loginType,
            CancellationTokenSource cancellationTokenSource, ILogService logService,
            IApplicationSettingsCacheService applicationSettingsCacheService, IConnectionProvider connectionProvider,
            ITaskFactory taskFactory, IContainerProvider containerProvider, ILoginStateContextPublisher loginStateContextPublisher);
        bool CanLaunchBrowser();

        void ShowView(UiViewsAtLogOn viewAtLogOn);
        Task InitEnhancedDirectory(IUserInfo userInfo);
        void UnInitEnhancedDirectory();

        void LoginService(UiServicesWithLogOnLogOff service);
        void LogOffService(UiServicesWithLogOnLogOff service);

        void LoginView(UiViewsWithLogOnLogOff view);
        void LogOffView(UiViewsWithLogOnLogOff view);

        Task<bool> StartVersionManagementAsync(string version);
        void UpdateAutoStart(bool autoStart, UiAutoStartType type);
        void UpdatePendingConnections(IEnumerable<FirmConnectionsWithGroups> pendingConnections);

        Task<TaskCompletionSource<object>> LogOffMainView();
        Task WaitForComplianceView();
        Task ExitAsync(ExitFrom exitFrom);
    }

    public enum UiViewsAtLogOn
    {
        MainView,
        ForgotPassword,
        ChangePassword,
        ChangeNeighborSettings,
        SetTouchSetting,
    }

    public enum UiServicesWithLogOnLogOff
    {
        ShellVisibilityService,
        ToastNotificationManager,
        DialPadService,
        ButtonDisplayService,
        ButtonConnectionManager,
        NamedPipeService,
    }

    public enum UiViewsWithLogOnLogOff
    {
        ClickToCallSettings,
        CloudDialToneSettings,
        ShellViewModel,
        GlobalSearch,
        CallHistory,
        Groups,
        CreateConnections
    }

    /// <summary>
    /// CU and Standard share the values of Squirrel and Msi, so they compare equal, and ToString on
    /// such a value may give either name.
    /// </summary>
    public enum UiAutoStartType
    {
        Squirrel,
        Msi,

        // The names the login step and the logon service give them: the auto-updater's start (CU)
        // and the installer's (Standard).
        CU = Squirrel,
        Standard = Msi
    }
}
