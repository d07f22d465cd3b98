/*
 * Runs the application's self-update. It picks an update method from app settings once, at
 * construction, builds a matching version manager on demand, and drives that manager through a
 * download, a restart prompt and the launch of the updater. Progress reports from the manager are
 * pushed into bindable properties that raise change notifications for the UI. The version manager
 * is created per call and disposed when the call ends, so no manager state carries over between
 * update runs.
 */
using System;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.AutoUpdate;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.FileDownload;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using DrameNix.Common.Wpf.Components.AutoUpdate;
using DrameNix.Contracts;
using C9Theme;
using Prism.Mvvm;

namespace QuabeVia.Services
{
	public partial class UpdateService : BindableBase, IUpdateService
	{
		private readonly ILogService _logService;
		private readonly ISystemIOService _ioService;
		private readonly ISystemService _systemService;
		private readonly IDialogService _dialogService;
		private readonly IAssemblyService _assemblyService;
		private readonly IFileDownloadService _fileDownloadService;
		private readonly IUserInfoCacheService _userInfoCacheService;
		private readonly IAppSettingsService _appSettingsService;
		private readonly IShellVisibilityService _shellVisibilityService;
		private readonly IEnvironmentService _environmentService;
		private readonly IApplicationParameters _applicationParameters;

		/// <summary>
		/// Null means no update method was configured; this value is set by SetUpdateMethod during
		/// construction and read by GetVersionManager and AreUpdatesEnabled.
		/// </summary>
		private UpdateMethod? _updateMethod;

		private string _message;
		private bool _isUpdateRunning;
		private bool _isDownloading;
		private int _progressPercentage;

		public UpdateService(ILogService logService, ISystemIOService ioService, ISystemService systemService, IDialogService dialogService, IAssemblyService assemblyService, IFileDownloadService fileDownloadService, IUserInfoCacheService userInfoCacheService, IAppSettingsService appSettingsService, IShellVisibilityService shellVisibilityService, IEnvironmentService environmentService, IApplicationParameters applicationParameters)
		{
			_ioService = ioService;
			_logService = logService;
			_systemService = systemService;
			_dialogService = dialogService;
			_assemblyService = assemblyService;
			_fileDownloadService = fileDownloadService;
			_userInfoCacheService = userInfoCacheService;
			_appSettingsService = appSettingsService;
			_shellVisibilityService = shellVisibilityService;
			_environmentService = environmentService;
			_applicationParameters = applicationParameters;

			// This call must come after the settings service field is assigned, because
			// SetUpdateMethod reads that field; every later update decision depends on its result.
			SetUpdateMethod();
		}

		/// <summary>
		/// These properties are written by the progress callback in StartVersionManagement;
		/// SetProperty raises a change notification only when the new value differs from the stored
		/// one.
		/// </summary>
		public string Message
		{
			get { return _message; }
			private set { SetProperty(ref _message, value); }
		}

		public bool IsUpdateRunning
		{
			get { return _isUpdateRunning; }
			private set { SetProperty(ref _isUpdateRunning, value); }
		}

		public bool IsDownloading
		{
			get { return _isDownloading; }
			private set { SetProperty(ref _isDownloading, value); }
		}

		public int ProgressPercentage
		{
			get { return _progressPercentage; }
			private set { SetProperty(ref _progressPercentage, value); }
		}

		/// <summary>
		/// Chooses the update method once, at construction. The Squirrel setting wins over the
		/// per-user MSI setting. If neither flag is set, the method stays null and no version
		/// manager is ever created.
		/// </summary>
		private void SetUpdateMethod()
		{
			if (_appSettingsService.Get(BooleanAppSetting.IsSquirrel).GetValueOrDefault())
			{
				_updateMethod = UpdateMethod.Squirrel;
				return;
			}

			if (_appSettingsService.Get(BooleanAppSetting.IsMsiPerUser).GetValueOrDefault())
			{
				_updateMethod = UpdateMethod.MsiPerUser;
			}
		}

		/// <summary>
		/// Being virtual, this method can be overridden to supply another manager. Each call
		/// constructs a new manager that the caller owns and must dispose; it returns null when no
		/// method is configured.
		/// </summary>
		protected virtual IVersionManager GetVersionManager()
		{
			if (_updateMethod != null)
			{
				switch (_updateMethod.Value)
				{
					case UpdateMethod.Squirrel:
						return new VersionManagerSquirrel(_logService, _systemService, _assemblyService, _userInfoCacheService, _appSettingsService, _environmentService);
					case UpdateMethod.MsiPerUser:
						// Unlike the Squirrel manager, the per-user MSI manager also takes the
						// RestServer value from the application parameters.
						return new VersionManagerMsiPerUser(_logService, _ioService, _assemblyService, _fileDownloadService, _userInfoCacheService, _shellVisibilityService, _environmentService, _applicationParameters.RestServer);
				}
			}
			return null;
		}

		/// <summary>
		/// True when SetUpdateMethod chose an update method, that is when the version manager can
		/// be created (the interface's member; the class's other part is not in the sources).
		/// </summary>
		public bool AreUpdatesEnabled => _updateMethod != null;

		/// <summary>
		/// Performs auto update of the QuabeVia application
		/// </summary>
		/// <param name="version">if version is null update to the latest, else update to specific version</param>
		public async Task<bool> StartVersionManagement(string version = null)
		{
			if (!AreUpdatesEnabled)
			{
				_logService.Info("User is not enabled for auto updates");
				return false;
			}

			// IsUpdateRunning is set from progress reports here, so a second call is refused while
			// the latest report is incomplete.
			if (IsUpdateRunning)
			{
				return false;
			}

			// The using block disposes the manager on every exit path, the early returns included;
			// a null manager is allowed in using, and nothing is disposed then.
			using (var versionManager = GetVersionManager())
			{
				if (versionManager == null)
				{
					return false;
				}

				// System.Progress posts each report to the synchronization context captured when
				// it is created, so when this runs on the UI thread, the bound properties change
				// on that thread.
				var downloadProgress = new System.Progress<DownloadProgress>(progress =>
				                                                     {
					                                                     Message = progress.Message;
					                                                     // IsUpdateRunning and IsDownloading both follow the
					                                                     // report's completion flag, so a complete report
					                                                     // lifts the running guard again.
					                                                     IsUpdateRunning = IsDownloading = !progress.IsComplete;
					                                                     // The cast to int drops any fraction, so 42.9
					                                                     // percent shows as 42.
					                                                     ProgressPercentage = (int) progress.ProgressPercentage;
				                                                     });

				// A false result from the manager means no update was prepared, and the user is
				// not asked to restart.
				if (!await versionManager.StartVersionManagement(version, downloadProgress))
				{
					return false;
				}

				// Any result other than true from the dialog counts as declining, and the updater
				// is not launched.
				if (_dialogService.ShowDialog("Restart", "An updated version of Dalmemex application is available, would you like to restart ?", DialogType.YesNo) != true)
				{
					_logService.Info("User chooses to not update");
					return false;
				}

				// The method returns the result of launching the updater.
				return versionManager.LaunchAutoUpdater();
			}
		}
	}
}
