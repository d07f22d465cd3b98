/*
 * Presents the shared call history list with filtering, and lets the user toggle call diversion on
 * PBX and Cloud Dial Tone extensions. Entries come from the call history service through a WPF
 * default collection view, whose filter and refresh are driven by the service. The selected
 * call-type descriptions in SelectedItems feed the service's type filter whenever they change.
 * Login trims the call types to the user's dial tone product. Divert actions report through the
 * Saved status and then recompute the aggregate "all/any diverting" flags that the bindings read.
 * OnLoaded and OnUnloaded are expected to run in pairs, because they attach and detach the
 * extension-registration handler.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Notification;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Search;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using IExtension = C9CallTypes.Pbx.Contracts.Services.ExtensionServices.IExtension;
using QuabeVia.Components.VoiceRecording;
using IExtensionService = C9CallTypes.Pbx.Contracts.Services.ExtensionServices.IExtensionService;
using DrameNix.Common.Components.ApplicationConfiguration;
using C9CallTypes.Pbx.Services.PbxServices;

namespace QuabeVia.Components.CallHistory
{
	/// <summary>
	/// Aggregate divert flags and Saved are only recomputed by the methods below; nothing here
	/// polls the services.
	/// </summary>
	public class CallHistoryViewModel : SelectableViewModelBase, ICallHistoryViewModel
	{
		private readonly IAudioControl _audioControl;
		private readonly IEventAggregator _eventAggregator;
		private readonly ILogService _logService;
		private readonly IUserPreferenceCacheService _userPreferenceCacheService;
		private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
		private readonly INotificationService _notificationService;
		private readonly IRegionManager _regionManager;
		private readonly IPbxManager _pbxManager;

		private bool _audioHistoryEnabled;
		/// <summary>
		/// Reset to None at the start of each divert operation, so that two successive results that
		/// are the same still raise a property change.
		/// </summary>
		private SaveStatus _saved;
		private CallHistoryTab _visibleTab;
		private int _noOfMissedCalls;
		private IExtensionService _extensionService;
		private bool _allExtensionsDiverting;
		private bool _anyExtensionsDivertible;
		private ICdtManager _cdtManager;
		private bool _allCdtExtensionsDiverting;
		private bool _anyCdtExtensionDiverting;
		private bool _anyCdtExtensionsDivertible;
		private bool _showExtensionFilterBox;
		private bool _isCdtEnabled;
		private bool _isC2cEnabled;

		private readonly ISearchHelper _searchHelper;
		/// <summary>
		/// Default view of the service's entry collection; its filter is the service's predicate.
		/// </summary>
		private readonly ICollectionView _collectionView;

		public CallHistoryViewModel(ILogService logService, IEventAggregator eventAggregator,
			ICallHistoryService callHistoryService, IAudioControl audioControl,
			IUserPreferenceCacheService userPreferenceCacheService,
			IApplicationSettingsCacheService applicationSettingsCacheService,
			IPlaybackService playbackService, IExtensionService extensionService,
			ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory,
			INotificationService notificationService,
			IRegionManager regionManager,
			IPbxManager pbxManager,
			ICdtManager cdtManager,
			IRecordingStatusService recordingStatusService)
		{
			_logService = logService;
			PlaybackService = playbackService;
			ExtensionService = extensionService;
			SpeedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
			_eventAggregator = eventAggregator;
			CallHistoryService = callHistoryService;
			// The list shows the entries through their default view, filtered by the service and
			// refreshed whenever the service's filter changes.
			_collectionView = CollectionViewSource.GetDefaultView(CallHistoryService.Entries);
			// The view calls this predicate for every entry, so the service decides visibility
			// from its own search, status, type and extension criteria.
			_collectionView.Filter = CallHistoryService.OnFilter;
			CallHistoryService.RefreshFilterEvent += CallHistoryService_RefreshFilterEvent;
			// Both handlers run on the UI thread because they change bound properties and
			// collections.
			_eventAggregator.GetEvent<LoginCompleted>().Subscribe(OnLoginCompleted, ThreadOption.UIThread);
			_eventAggregator.GetEvent<CloseCallHistory>().Subscribe(Close, ThreadOption.UIThread);
			_audioControl = audioControl;
			_userPreferenceCacheService = userPreferenceCacheService;
			_applicationSettingsCacheService = applicationSettingsCacheService;
			_notificationService = notificationService;
			_regionManager = regionManager;
			_pbxManager = pbxManager;
			CdtManager = cdtManager;
			// Divert changes reported by the CDT manager recompute the CDT flags immediately, even
			// while the panel is closed.
			CdtManager.OnCdtExtDivertStatusChanged += RefreshAllCdtExtensionsDiverting;
			RecordingStatusService = recordingStatusService;
			CallHistoryCallTypes = new ObservableCollection<string>();
			// Each enum value except All becomes one filter option, named by its Description
			// attribute.
			foreach (CallHistoryCallType enumItems in Enum.GetValues(typeof(CallHistoryCallType)))
			{
				if (enumItems != CallHistoryCallType.All)
				{
					CallHistoryCallTypes.Add(GetDescription(enumItems));
				}
			}
			ClearHistoryCommand = new DelegateCommand(ClearHistory);
			SearchCommand = new DelegateCommand(Search);
			RedialCommand = new DelegateCommand<ICallHistoryEntry>(OnRedial);
			SetDivertCommand = new DelegateCommand<IExtension>(SetDivert);
			SetAllDivertCommand = new DelegateCommand(SetAllDivert);
			SetCdtDivertCommand = new DelegateCommand<long?>(OnSetCdtDivert);
			SetAllCdtDivertCommand = new DelegateCommand(OnSetAllCdtDivert);
			SetCdtDivertTargetCommand = new DelegateCommand<ICdtExtensionViewModel>(OnSetCdtDivertTarget);
			ResetFilterCommand = new DelegateCommand(ResetFilter);

			// Every call type starts selected, so the initial filter shows entries of all types.
			SelectedItems = new ObservableCollection<string>(CallHistoryCallTypes);
			SelectedItems.CollectionChanged += OnSelectedItemsChanged;
			// Set through the field here, because no binding is listening yet during construction.
			_showExtensionFilterBox = SelectedItems.Contains(GetDescription(CallHistoryCallType.CloudDialTone));
		}

		private void CallHistoryService_RefreshFilterEvent(object sender, EventArgs e)
		{
			_collectionView.Refresh();
		}
		
		public SaveStatus Saved
		{
			get { return _saved; }
			set { SetProperty(ref _saved, value); }
		}

		private void ResetFilter()
		{
			// Restores every filter to its widest setting: empty search, all statuses, all call
			// types and all extensions.
			CallHistoryService.SearchText = string.Empty;
			CallHistoryService.SelectedCallHistoryStatus = CallHistoryStatus.All;

			// Clear raises a Reset change, which reaches OnSelectedItemsChanged and so updates the
			// service filter and the extension box visibility.
			SelectedItems.Clear();
			SelectedItems.AddRange(CallHistoryCallTypes);

			CallHistoryService.SelectedExtensionNumbers.Clear();
			CallHistoryService.SelectedExtensionNumbers.AddRange(CallHistoryService.Extensions);
		}

		public ObservableCollection<string> SelectedItems { get; set; }

		public bool ShowExtensionFilterBox
		{
			get { return _showExtensionFilterBox; }
			set { SetProperty(ref _showExtensionFilterBox, value); }
		}

		private void OnSelectedItemsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// The raw change args are passed on, so the service sees which descriptions were added
			// or removed.
			CallHistoryService.OnCallTypeFilterChanged(e);
			// The extension filter box is only relevant while Cloud Dial Tone calls are part of
			// the filter.
			ShowExtensionFilterBox = SelectedItems.Contains(GetDescription(CallHistoryCallType.CloudDialTone));
		}

		static string GetDescription(Enum e)
		{
			// Reads the Description attribute from the enum field by reflection; a value without
			// one falls back to its name, so a value named Pbx with no attribute yields "Pbx".
			var attributes = (System.ComponentModel.DescriptionAttribute[])e.GetType().GetField(e.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
			return attributes.Length > 0 ? attributes[0].Description : e.ToString();
		}

		private void OnExtensionRegistered(List<IExtension> obj)
		{
			RefreshAllExtensionsDiverting();
		}

		private void Close(string s)
		{
			// Only publishes the flyout close while the panel is open, so the event is ignored
			// otherwise.
			if (CallHistoryService.IsCallHistoryOpened)
				_eventAggregator.GetEvent<CloseFlyout>().Publish(FlyoutLocation.Left);
		}

		public ObservableCollection<string> CallHistoryCallTypes { get; }
		public IPlaybackService PlaybackService { get; }
		public ICallHistoryService CallHistoryService { get; }

		public bool AudioHistoryEnabled
		{
			get { return _audioHistoryEnabled; }
			set { SetProperty(ref _audioHistoryEnabled, value); }
		}

		public ICommand RedialCommand { get; }
		public new ICommand ClearHistoryCommand { get; private set; }
		public ICommand CloseCommand { get; set; }
		public ICommand ResetFilterCommand { get; }
		public ICommand SearchCommand { get; set; }
		public ICommand SetDivertCommand { get; }
		public ICommand SetAllDivertCommand { get; }
		public ICommand SetCdtDivertCommand { get; }
		public ICommand SetAllCdtDivertCommand { get; }
		public ICommand SetCdtDivertTargetCommand { get; }
		public CallHistoryTab VisibleTab
		{
			get { return _visibleTab; }
			set
			{
                // Only a real change of tab counts; opening the call history tab marks all unseen
                // calls as seen and then reloads the count, normally to zero.
                if (SetProperty(ref _visibleTab, value))
                {
                    if (value == CallHistoryTab.CallHistory)
                    {
                        CallHistoryService.ResetUnseenCallHistoryCount();
                        NoOfMissedCalls = CallHistoryService.GetUnseenCallHistoryCount();
                    }
                }
            }
		}

		public int NoOfMissedCalls
		{
			get
			{
				return _noOfMissedCalls;
			}
			set
			{
				SetProperty(ref _noOfMissedCalls, value);
			}
		}

		public IExtensionService ExtensionService
		{
			get
			{
				return _extensionService;
			}
			set
			{
				SetProperty(ref _extensionService, value);
			}
		}

		public ICdtManager CdtManager
		{
			get
			{
				return _cdtManager;
			}
			set
			{
				SetProperty(ref _cdtManager, value);
			}
		}

		public IRecordingStatusService RecordingStatusService { get; }

		public ISpeedDialExtensionManagerFactory SpeedDialExtensionManagerFactory { get; }

		public bool AllExtensionsDiverting
		{
			get
			{
				return _allExtensionsDiverting;
			}
			set
			{
				SetProperty(ref _allExtensionsDiverting, value);
			}
		}
		
		public bool AnyCdtExtensionDiverting
		{
			get
			{
				return _anyCdtExtensionDiverting;
			}
			set
			{
				SetProperty(ref _anyCdtExtensionDiverting, value);
			}
		}

		public bool AllCdtExtensionsDiverting
		{
			get
			{
				return _allCdtExtensionsDiverting;
			}
			set
			{
				SetProperty(ref _allCdtExtensionsDiverting, value);
			}
		}

		public bool AnyExtensionsDivertible
		{
			get
			{
				return _anyExtensionsDivertible;
			}
			set
			{
				SetProperty(ref _anyExtensionsDivertible, value);
			}
		}

		public bool AnyCdtExtensionsDivertible
		{
			get
			{
				return _anyCdtExtensionsDivertible;
			}
			set
			{
				SetProperty(ref _anyCdtExtensionsDivertible, value);
			}
		}


		private void OnLoginCompleted(UserInfo a)
		{
			// Product settings are read from the user preference cache, which is expected to be
			// filled by the time login completes.
			AudioHistoryEnabled = _userPreferenceCacheService.General.AudioHistoryEnable;
			_isCdtEnabled = _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CDT;
			_isC2cEnabled = _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.ClickToCall;

			// Without the Cloud Dial Tone product its call type is removed from the options and
			// from the selection; the removal raises a change, so the filter and the extension box
			// update too.
			if (!_isCdtEnabled)
			{
				var productName = GetDescription(CallHistoryCallType.CloudDialTone);
				CallHistoryCallTypes.Remove(productName);
				SelectedItems.Remove(productName);
			}

			// The Pbx type is kept only for the Click-to-Call product, so a CDT user sees neither
			// Pbx nor, for other products, Cloud Dial Tone.
			if (!_isC2cEnabled)
			{
				var productName = GetDescription(CallHistoryCallType.Pbx);
				CallHistoryCallTypes.Remove(productName);
				SelectedItems.Remove(productName);
			}

			// Audio history playback is started on a worker task, so login handling does not wait
			// on the audio device.
			if (AudioHistoryEnabled)
				Task.Factory.StartNew(() => _audioControl.PlayAudioHistory(PlayAudioHistoryFunc.Enable, 0));
		}

		public async Task LoadExtensionDivertStatusesAsync()
		{
			// Divert status is only loaded in Cloud Dial Tone mode; in other modes the CDT flags
			// keep their last values.
			if (SpeedDialExtensionManagerFactory.ExtensionMode == ExtensionMode.CloudDialTone)
			{
				await CdtManager.LoadExtensionDivertStatus();
				RefreshAllCdtExtensionsDiverting();
			}
		}

		private void OnRedial(ICallHistoryEntry entry)
		{
			CallHistoryService.OnRedial(entry, InvokeSource.Ui);
			// CloseCommand may be unassigned, in which case the redial happens but the panel stays
			// open.
			CloseCommand?.Execute(null);
		}

		private void SetDivert(IExtension extension)
		{
			Saved = SaveStatus.None;

			// The extension's IsDiverted value is passed as the desired state, so the binding must
			// already have written the new state before the command runs.
			if (ExtensionService.TryDivertExtension(extension.Number, extension.IsDiverted))
			{
				RefreshAllExtensionsDiverting();
				Saved = SaveStatus.Succeeded;
			}
			else
			{
				// On failure the in-progress flag is cleared and the user gets an error
				// notification naming the extension.
				extension.IsDiverting = false;

				_notificationService.Publish(
					$"Extension {extension.DisplayName} - {extension.Number}: failed to change divert status",
					NotificationLevel.Error);
				Saved = SaveStatus.Failed;
			}
		}

		private void SetAllDivert()
		{
			Saved = SaveStatus.None;

			bool failed = false;
			// The target is read once before the loop, so every extension is driven to the same
			// state even if AllExtensionsDiverting changes during the loop.
			var extensionDivertTarget = AllExtensionsDiverting;

			// Only extensions that are divertible and that the user may divert are touched; a
			// failure on one does not stop the remaining ones.
			foreach (var extension in ExtensionService.UserExtensions.Where(x => x.IsDivertible && x.IsDivertibleByYou))
			{
				if (ExtensionService.TryDivertExtension(extension.Number, extensionDivertTarget))
				{
					extension.IsDiverting = extensionDivertTarget;
				}
				else
				{
					failed = true;
				}
			}

			// One failure anywhere marks the whole operation as failed, even if the other
			// extensions succeeded.
			if (failed)
			{
				_notificationService.Publish("Error while toggling divert status of all extensions",
					NotificationLevel.Error);
				Saved = SaveStatus.Failed;
			}
			else
			{
				Saved = SaveStatus.Succeeded;
			}

			// Recomputed on both outcomes, so the toggle reflects the actual states after partial
			// failures.
			RefreshAllExtensionsDiverting();
		}

		private async Task SetCdtDivertTarget(ICdtExtensionViewModel extVm)
		{
			// The target is only saved and applied while the extension is diverted; changing the
			// target of an undiverted extension does nothing here.
			if (extVm.DivertStatus)
			{
				await CdtManager.SaveCdtDivertTarget(extVm);
				await SetCdtDivert(extVm.ExtensionId);

				_logService.Kpi("Divert Target changed from Trader");
			}
		}

		private async Task SetCdtDivert(long? extensionId)
		{
			// A null id returns before Saved is touched, so the previous status stays.
			if (!extensionId.HasValue) return;

			Saved = SaveStatus.None;
			// Refreshed before the call so the aggregate flags follow the toggle the user just
			// changed.
			RefreshAllCdtExtensionsDiverting();

			var extVm = CdtManager.Extensions.FirstOrDefault(x => x.ExtensionId == extensionId.Value);

			if (extVm == null)
			{
				Saved = SaveStatus.Failed;
				return;
			}

			// Outcome of the divert call itself; it may be replaced by the result of saving the
			// target below.
			var succeeded = await CdtManager.DivertExtension(extensionId.Value);

			if (succeeded)
			{
				// The target is only saved when there is more than one choice and the selected
				// target differs from the previous one; for example, two targets and a newly
				// selected second target trigger a save.
				if (extVm != null && extVm.DivertTargetList != null && extVm.DivertTargetList.Count > 1 &&
				    extVm.DivertTarget != null && !extVm.DivertTarget.Equals(extVm.PreviousDivertTarget))
				{
					succeeded = await CdtManager.SaveCdtDivertTarget(extVm);
				}
			}

			// On failure the flags are refreshed again, so they match the manager's state after
			// the failed call.
			if (!succeeded)
			{
				RefreshAllCdtExtensionsDiverting();
				Saved = SaveStatus.Failed;
			}
			else
			{
				Saved = SaveStatus.Succeeded;
			}
		}

		private async Task SetAllCdtDivert()
		{
			Saved = SaveStatus.None;

			// The current "any diverting" flag is passed as the desired state for every CDT
			// extension.
			if (await CdtManager.DivertAllExtensions(AnyCdtExtensionDiverting))
			{
				Saved = SaveStatus.Succeeded;
			}
			else
			{
				Saved = SaveStatus.Failed;
			}


			RefreshAllCdtExtensionsDiverting();
		}
		private void RefreshAllExtensionsDiverting()
		{
			// All() on an empty sequence is true, so with no divertible extensions the "all
			// diverting" flag reads true.
			AllExtensionsDiverting = ExtensionService.UserExtensions.Where(x => x.IsDivertible).All(e => e.IsDiverted);
			// The icon counts every user extension, divertible or not.
			_pbxManager.UseDivertIcon = ExtensionService.UserExtensions.Any(e => e.IsDiverted);
		}

		private void RefreshAllCdtExtensionsDiverting()
		{
			AnyCdtExtensionsDivertible = CdtManager.Extensions.Any(x => x.IsDivertToggleEnabled);
			// DefaultIfEmpty turns an empty set into a single null, which fails the test, so with
			// no toggle-enabled extensions the flag is false; with two enabled and one diverted it
			// is also false while the "any" flag is true.
			AllCdtExtensionsDiverting = CdtManager.Extensions.Where(x => x.IsDivertToggleEnabled).DefaultIfEmpty()
				.All(x => x != null && x.DivertStatus);
			AnyCdtExtensionDiverting = CdtManager.Extensions.Any(x => x.IsDivertToggleEnabled && x.DivertStatus);

		}

		public void OnLogOff()
		{
			// Stops audio history only if it was on, and clears the flag so a second log-off does
			// not stop it again.
			if (AudioHistoryEnabled)
			{
				AudioHistoryEnabled = false;
				_audioControl.PlayAudioHistory(PlayAudioHistoryFunc.Stop, 1);
			}
		}

		public override void OnLoaded()
		{
			// Navigates the working region to the call history view whenever the panel is loaded.
			_regionManager.RequestNavigate(RegionName.WorkingRegion, new Uri("CallHistoryView", UriKind.Relative));
			CallHistoryService.IsCallHistoryOpened = true;
			CallHistoryService.RefreshCanAdd();
			NoOfMissedCalls = CallHistoryService.GetUnseenCallHistoryCount();
			// Same rule as RefreshAllExtensionsDiverting, computed here without touching the
			// divert icon.
			AllExtensionsDiverting = ExtensionService.UserExtensions.Where(x => x.IsDivertible).All(e => e.IsDiverted);
			AnyCdtExtensionDiverting= CdtManager.Extensions.Any(x => x.IsDivertToggleEnabled && x.DivertStatus);
			// AnyExtensionsDivertible is only recomputed here, so it reflects the state when the
			// panel was opened.
			AnyExtensionsDivertible = ExtensionService.UserExtensions.Any(x => x.IsDivertible && x.IsDivertibleByYou);
			// Subscribed on each load and removed in OnUnloaded; an extra load without an unload
			// would attach the handler twice.
			_extensionService.RegisteredExtensions += OnExtensionRegistered;
			base.OnLoaded();
		}

		public override bool OnUnloaded()
		{
			CallHistoryService.IsCallHistoryOpened = false;
			// Playback is stopped and the status filter reset, so a reopened panel starts with all
			// statuses and no audio.
			PlaybackService.Stop(true);
			CallHistoryService.SelectedCallHistoryStatus = CallHistoryStatus.All;
			// Reloading the count after closing lets the badge show calls that were not seen.
			NoOfMissedCalls = CallHistoryService.GetUnseenCallHistoryCount();
			_extensionService.RegisteredExtensions -= OnExtensionRegistered;
			return base.OnUnloaded();
		}

		private void ClearHistory()
		{
			CallHistoryService.Clear(false);
		}

		private void Search()
		{
			CallHistoryService.OnSearch();
		}

		/// <summary>
		/// async void wrapper, because the delegate command needs a void handler; the command
		/// returns before the divert completes.
		/// </summary>
		private async void OnSetCdtDivert(long? id)
		{
			await SetCdtDivert(id);
		}

		private async void OnSetAllCdtDivert()
		{
			await SetAllCdtDivert();
		}

		/// <summary>
		/// Starts the target update without awaiting it, so the command returns before the save and
		/// divert finish.
		/// </summary>
		private void OnSetCdtDivertTarget(ICdtExtensionViewModel extensionVm)
		{
			SetCdtDivertTarget(extensionVm);
		}
	}
}
