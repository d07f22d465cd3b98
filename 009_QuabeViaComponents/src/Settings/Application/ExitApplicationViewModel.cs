/*
 * Backs the exit dialog. When shown, it checks whether any call is still in progress and reports
 * whether either SSO login flag is set. On command, it passes the user's logout choice to the
 * shell visibility service and then starts the exit.
 */
using System.Linq;
using System.Windows.Input;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Pbx.Models;
using DrameNix.Contracts;
using DalbeDex.Common.Components.CallManager;
using Prism.Commands;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.Application
{
	public class ExitApplicationViewModel : SelectableViewModelBase, IExitApplicationViewModel
	{
		private readonly ILogService _logService;
		private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
		private readonly IShellVisibilityService _shellVisibilityService;
		private readonly ICallStore _callStore;

		private bool _hasActiveCalls;
		private bool _userLogout;

		public bool HasActiveCalls
		{
			get => _hasActiveCalls;
			set => SetProperty(ref _hasActiveCalls, value);
		}

		public bool IsIdpSsoUser
		{
			get
			{
				return _applicationSettingsCacheService.LoginSettings.SpInitiatedSsoEnabled;
			}
		}

		public bool IsSsoUser
		{
			get
			{
				// True when either IwaEnabled or IsIdpSsoUser is set.
				return _applicationSettingsCacheService.LoginSettings.IwaEnabled || IsIdpSsoUser;
			}
		}

		public bool UserLogout
		{
			get => _userLogout;
			set => SetProperty(ref _userLogout, value);
		}

		public ExitApplicationViewModel(ILogService logService, IShellVisibilityService shellVisibilityService, ICallStore callStore, IApplicationSettingsCacheService applicationSettingsCacheService)
		{
			_logService = logService;
			_shellVisibilityService = shellVisibilityService;
			_callStore = callStore;
			_applicationSettingsCacheService = applicationSettingsCacheService;

			ExitApplicationCommand = new DelegateCommand(OnExitApplication);
		}

		public override void OnLoaded()
		{
			// A call counts if it is active on the UI or in progress on the backend with another
			// user. The check runs once per load and does not track later calls.
			HasActiveCalls = _callStore.Calls.Any(c => c.IsActiveOnUi || c.CallState == CallUiStates.InCallWithOtherUserOnBackend);
			base.OnLoaded();
		}

		/// <summary>
		/// UserLogout is copied before ExitApplicationAsync starts so the shell sees the choice;
		/// the returned task is not awaited.
		/// </summary>
		private void OnExitApplication()
		{
			_shellVisibilityService.UserLogout = UserLogout;
			_shellVisibilityService.ExitApplicationAsync();
		}

		public ICommand ExitApplicationCommand { get; set; }
	}

}
