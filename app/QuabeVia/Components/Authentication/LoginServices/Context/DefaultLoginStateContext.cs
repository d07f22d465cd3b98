/*
 * Holds the username, password and SSO token for the default login screen and works out whether
 * login and automatic login are allowed. Initial values come from the application parameters (SSO
 * token) and the cached login settings. Each credential setter reruns CalculateCanLogIn when its
 * value changes, while the auto-login check runs once, at the end of the constructor.
 */
using System.Security;
using Prism.Mvvm;
using DrameNix.Common.Models;
using DrameNix.Common.Components.ApplicationConfiguration;
using System.Text.RegularExpressions;

namespace QuabeVia.Components.Authentication.LoginServices.Context
{
	public class DefaultLoginStateContext : LoginStateContextBase, IDefaultLoginStateContext
	{
		private readonly IApplicationParameters _applicationParameters;
		private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
		private string _userName;
		private SecureString _password;
		private string _ssoToken;
		private bool _savePassword;

		public DefaultLoginStateContext(IApplicationParameters applicationParameters, IApplicationSettingsCacheService applicationSettingsCacheService)
		{
			_applicationParameters = applicationParameters;
			_applicationSettingsCacheService = applicationSettingsCacheService;

			SsoToken = applicationParameters.SsoToken;

			// UserName is assigned before Password because changing a non-empty username clears
			// the password. At this point the field is still null, so nothing is cleared.
			UserName = _applicationSettingsCacheService.LoginSettings.UserName;
			SavePassword = _applicationSettingsCacheService.LoginSettings.RememberPassword;
			if (SavePassword || _applicationSettingsCacheService.LoginSettings.DevAutoLogin)
			{
				if (_applicationSettingsCacheService.LoginSettings.Password?.Length > 0)
				{
					Password = _applicationSettingsCacheService.LoginSettings.Password;
				}
			}

			CalculateCanAutoLogin();
		}

		public string UserName
		{
			get { return _userName; }
			set
			{
				// The password is emptied whenever a username was already set, and this happens
				// before the comparison, so even reassigning the same name clears it.
				if (!string.IsNullOrEmpty(_userName))
				{
					Password = new SecureString();
				}
				if (SetProperty(ref _userName, value))
				{
					CalculateCanLogIn();
				}
			}
		}

		public SecureString Password
		{
			get { return _password; }
			set
			{
				if (SetProperty(ref _password, value))
				{
					CalculateCanLogIn();
				}
			}
		}

		public string SsoToken
		{
			get { return _ssoToken; }
			set
			{
				if (SetProperty(ref _ssoToken, value))
				{
					CalculateCanLogIn();
				}
			}
		}

		public bool SavePassword
		{
			get { return _savePassword; }
			set { SetProperty(ref _savePassword, value); }
		}

		public override void CalculateCanLogIn()
		{
			// The name must start with a letter, be followed by at least one letter or digit, and
			// be under 63 characters: "a1" passes, while "a" and "1abc" fail.
			var isUserNameValid = !string.IsNullOrEmpty(UserName) && Regex.IsMatch(UserName, "^[a-zA-Z]{1}[a-zA-Z0-9]+$") && UserName.Length < 63;
			// When an SSO token is present, the username and password are not checked at all.
			var isValidCredentials = string.IsNullOrEmpty(SsoToken)
			                                             ? isUserNameValid && Password?.Length > 0
			                                             : !string.IsNullOrEmpty(SsoToken);
			CanLogin = isValidCredentials && LoginProgressState == LoginProgressState.NotLoggedIn;
		}

		public override void CalculateCanAutoLogin()
		{
			var isUserNameValid = !string.IsNullOrEmpty(UserName) && Regex.IsMatch(UserName, "^[a-zA-Z]{1}[a-zA-Z0-9]+$") && UserName.Length < 63;
			// Unlike CalculateCanLogIn, the non-SSO case also needs AutoLogin or DevAutoLogin, and
			// the progress state is not checked.
			var isValidCredentials = string.IsNullOrEmpty(SsoToken)
			                                             ? isUserNameValid && Password?.Length > 0 &&
			                                               (_applicationSettingsCacheService.LoginSettings.AutoLogin || _applicationSettingsCacheService.LoginSettings.DevAutoLogin)
			                                             : !string.IsNullOrEmpty(SsoToken);

			CanAutoLogin = isValidCredentials;
		}

	}
}
