/*
 * Base for login strategies: it exposes the state context of type T through query methods that
 * LoginManager uses to gate login, cancel and logout. Host matching, initialization, login and
 * logoff are left to subclasses, and the base also keeps a one-shot flag for relogin requests.
 */
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using Prism.Mvvm;
using DrameNix.Common.Events;
using QuabeVia.Components.Authentication.LoginServices.Context;
using QuabeVia.Components.Authentication.LoginServices.LogoffSteps;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;

namespace QuabeVia.Components.Authentication.LoginServices.Strategy
{
	public abstract class LoginStrategyBase<T> : BindableBase, ILoginStrategy<T>, ILoginStrategy where T : ILoginStateContext
	{
		private T _loginStateContext;
		/// <summary>
		/// Set by PrepareRelogin when a relogin arrives during a login; InvokeRelogin consumes it.
		/// </summary>
		public bool RequestRelogin { get; private set; }
		public T LoginStateContext
		{
			get => _loginStateContext;
			protected set => SetProperty(ref _loginStateContext, value);
		}

		public ILoginStateContextPublisher LoginStateContextPublisher { get; protected set; }
		public abstract bool CanHandleLogin(LoginParameters parameters);
		
		/// <summary>
		/// Publishes ReLogin at most once per PrepareRelogin. The flag is cleared before
		/// publishing, so further calls do nothing until the flag is set again.
		/// </summary>
		public virtual void InvokeRelogin(IEventAggregator eventAggregator,
            string message
        )
		{
			if (RequestRelogin)
			{
				RequestRelogin = false;
				eventAggregator.GetEvent<ReLogin>().Publish(message);
			}
		}

        public virtual void PrepareRelogin()
        {
	        RequestRelogin = true;
        }

        public abstract Task<bool> InitializeAsync(LoginManager loginManager, CancellationTokenSource cancellationTokenSource);

        public abstract Task<bool> TryLogin(LoginManager loginManager,
            string message,
            bool allowRetry,
            CancellationTokenSource cancellationTokenSource
        );

        /// <summary>
        /// These queries read LoginStateContext directly, so a subclass must set it before
        /// LoginManager calls them.
        /// </summary>
        public bool CanLogin()
        {
            return LoginStateContext.CanLogin;
        }

        public bool CanAutoLogin()
		{
			return LoginStateContext.CanAutoLogin;
		}

		public bool CanCancel()
		{
			return LoginStateContext.CanCancel;
		}

		public LoginProgressState GetLoginProgressState()
        {
            return LoginStateContext.LoginProgressState;
        }

        public LoginStatus GetLoginStatus()
        {
            return LoginStateContext.LoginStatus;
        }

        public abstract Task<LogOffResult> LogOff(LoginManager loginManager, bool isShutDown, string message, bool logoutest, bool tryCancel = false);
	}
}
