// Stands in for ILoginStrategy and ILoginStrategy<T>, which no part holds: the members of
// LoginStrategyBase that LoginManager and LoginFactory call.
namespace QuabeVia.Components.Authentication.LoginServices.Strategy
{
    using System.Threading;
    using System.Threading.Tasks;

    using QuabeVia.Components.Authentication.LoginServices.Context;
    using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
    using QuabeVia.Components.Authentication.LoginServices.LogoffSteps;

    /// <summary>
    /// The LoginManager is handed in on each call to InitializeAsync, TryLogin and LogOff rather
    /// than held by the interface, and the first two also take the CancellationTokenSource for that
    /// attempt.
    /// </summary>
    public interface ILoginStrategy
    {
        ILoginStateContextPublisher LoginStateContextPublisher { get; }
        bool CanHandleLogin(LoginParameters parameters);
        void PrepareRelogin();
        Task<bool> InitializeAsync(LoginManager loginManager, CancellationTokenSource cancellationTokenSource);
        Task<bool> TryLogin(LoginManager loginManager, string message, bool allowRetry, CancellationTokenSource cancellationTokenSource);
        bool CanLogin();
        bool CanAutoLogin();
        bool CanCancel();
        LoginProgressState GetLoginProgressState();
        LoginStatus GetLoginStatus();
        /// <summary>
        /// tryCancel is optional and stays false unless the caller passes true.
        /// </summary>
        Task<LogOffResult> LogOff(LoginManager loginManager, bool isShutDown, string message, bool logoutRest, bool tryCancel = false);
    }

    /// <summary>
    /// Adds the context, typed as T and limited to ILoginStateContext implementations, next to the
    /// untyped publisher of the base interface.
    /// </summary>
    public interface ILoginStrategy<T> : ILoginStrategy where T : ILoginStateContext
    {
        T LoginStateContext { get; }
    }
}
