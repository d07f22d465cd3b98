/*
 * Base state model for a login screen; it raises change notifications through Prism's BindableBase
 * so that bound views update. The read-only flags and messages have private setters and change
 * only through SetDisplayMessage, SetLoginProgressState and SetLoginStatus, each of which returns
 * whether anything changed. SetLoginProgressState derives the show, enable and edit flags from the
 * new progress state. CanLogin and CanAutoLogin are left to subclasses through the two abstract
 * calculations.
 */
using System;
using System.Runtime.Serialization;
using Prism.Mvvm;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;

namespace QuabeVia.Components.Authentication.LoginServices.Context
{
	[DataContract]
	public abstract class LoginStateContextBase : BindableBase, ILoginStateContext
	{
		private string _displayMessage;
		private bool _isDisplayMessageError;
		private LoginProgressState _loginProgressState;
		private bool _canCancel;
		private bool _canLogin;
		private bool _showLoginOption;
		private bool _showCancelOption;
		private bool _canEditUsernamePassword;
		private bool _allowUsernamePasswordLogin;
		private LoginStatus _loginStatus;
		private bool _canAutoLogin;

		protected LoginStateContextBase()
		{
			// Username/password login starts out allowed and the status starts as logged off; the
			// progress state keeps its enum default until it is set.
			AllowUsernamePasswordLogin = true;
			LoginStatus = LoginStatus.LoggedOff;
		}

		public bool AllowUsernamePasswordLogin
		{
			get { return _allowUsernamePasswordLogin; }
			set { SetProperty(ref _allowUsernamePasswordLogin, value); }
		}

		#region ReadOnly State

		/// <summary>
		/// DataMember marks the properties included when the object is serialized with a data
		/// contract serializer; AllowUsernamePasswordLogin is not marked.
		/// </summary>
		[DataMember]
		public string DisplayMessage
		{
			get { return _displayMessage; }
			private set { SetProperty(ref _displayMessage, value); }
		}

		[DataMember]
		public bool IsDisplayMessageError
		{
			get { return _isDisplayMessageError; }
			private set { SetProperty(ref _isDisplayMessageError, value); }
		}

		[DataMember]
		public LoginStatus LoginStatus
		{
			get => _loginStatus;
			private set => SetProperty(ref _loginStatus, value);
		}

		[DataMember]
		public LoginProgressState LoginProgressState
		{
			get { return _loginProgressState; }
			private set { SetProperty(ref _loginProgressState, value); }
		}

		[DataMember]
		public bool CanEditUsernamePassword
		{
			get { return _canEditUsernamePassword; }
			private set { SetProperty(ref _canEditUsernamePassword, value); }
		}

		[DataMember]
		public bool CanCancel
		{
			get { return _canCancel; }
			private set { SetProperty(ref _canCancel, value); }
		}

		[DataMember]
		public bool CanLogin
		{
			get { return _canLogin; }
			protected set { SetProperty(ref _canLogin, value); }
		}

		[DataMember]
		public bool CanAutoLogin
		{
			get { return _canAutoLogin; }
			protected set { SetProperty(ref _canAutoLogin, value); }
		}

		[DataMember]
		public bool ShowLoginOption
		{
			get { return _showLoginOption; }
			private set { SetProperty(ref _showLoginOption, value); }
		}

		[DataMember]
		public bool ShowCancelOption
		{
			get { return _showCancelOption; }
			private set { SetProperty(ref _showCancelOption, value); }
		}

		#endregion ReadOnly State

		public bool SetDisplayMessage(string displayMessage, bool isErrorMessage)
		{
			// Both values are written when either one differs, so changing only the error flag
			// also reassigns the text.
			if (DisplayMessage != displayMessage || IsDisplayMessageError != isErrorMessage)
			{
				DisplayMessage = displayMessage;
				IsDisplayMessageError = isErrorMessage;
				return true;
			}
			return false;
		}

		public bool SetLoginProgressState(LoginProgressState loginProgressState)
		{
			// Setting the same state again returns false and leaves the flags untouched, so they
			// are not recomputed.
			if (LoginProgressState != loginProgressState)
			{
				// The state is stored before the switch so that CalculateCanLogIn, called for
				// NotLoggedIn, already sees NotLoggedIn; the default subclass requires exactly
				// that state before it enables CanLogin.
				LoginProgressState = loginProgressState;
				switch (LoginProgressState)
				{
					case LoginProgressState.None:
						ShowLoginOption = false;
						ShowCancelOption = false;
						CanLogin = false;
						CanCancel = false;
						CanEditUsernamePassword = false;
						break;
					case LoginProgressState.NotLoggedIn:
						ShowLoginOption = true;
						ShowCancelOption = false;
						CalculateCanLogIn();
						CanCancel = false;
						CanEditUsernamePassword = true;
						break;
					case LoginProgressState.LoggingIn:
						ShowLoginOption = false;
						ShowCancelOption = true;
						CanLogin = false;
						CanCancel = true;
						CanEditUsernamePassword = false;
						break;
					case LoginProgressState.LoggedIn:
						ShowLoginOption = false;
						ShowCancelOption = false;
						CanLogin = false;
						CanCancel = false;
						CanEditUsernamePassword = false;
						DisplayMessage = string.Empty;
						IsDisplayMessageError = false;
						break;
					// LoggingOut and Cancelling both show the cancel option but keep it disabled.
					case LoginProgressState.LoggingOut:
						ShowLoginOption = false;
						ShowCancelOption = true;
						CanLogin = false;
						CanCancel = false;
						CanEditUsernamePassword = false;
						break;
					case LoginProgressState.Cancelling:
						ShowLoginOption = false;
						ShowCancelOption = true;
						CanLogin = false;
						CanCancel = false;
						CanEditUsernamePassword = false;
						break;
					default:
						// An unknown state throws after it has already been stored, leaving
						// LoginProgressState at the new value while the flags keep their old ones.
						throw new ArgumentOutOfRangeException();
				}
				return true;
			}
			return false;
		}

		public bool SetLoginStatus(LoginStatus loginStatus)
		{
			if (LoginStatus != loginStatus)
			{
				LoginStatus = loginStatus;
				return true;
			}
			return false;
		}

		public abstract void CalculateCanLogIn();

		public abstract void CalculateCanAutoLogin();


	}
}
