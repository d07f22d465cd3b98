/*
 * Sets up the dial-board button pad once a login event arrives: it builds the buttons, starts
 * pagination and connects each ringdown, shoutdown, intercom, hoot and TV-audio button to the
 * gateway, grouping subscriptions into batches when preferences allow. The login handler queues
 * its work on the dispatcher, where Initialize runs first, then the remote controller is told of
 * the logon, and a second later recording status and audio-profile notifications follow.
 * Initialize takes its settings from the user preference cache and the privacy service, and marks
 * the view model selected as its last step. The constructor also builds a command that refreshes
 * and re-syncs audio devices and one that toggles broadcast volume, and exposes the injected
 * services as properties for binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Converters;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.ViewModels.Base;
using DrameNix.Common.CallWell;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.Transcription;
using QuabeVia.Components.VoiceRecording;
using DalbeDex.Common.Components.CallManager;
using DrameNix.Common.Services.Interface;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Unity;
using IButtonStore = DrameNix.Common.DialPadState.IButtonStore;
using C9ButtonBoard.Contracts;
using System.Threading;
using C9Logging.Contracts;

namespace QuabeVia.Components.DialBoard
{
	public class ButtonPadViewModel : SelectableViewModelBase, IButtonPadViewModel
	{
		private readonly IGatewayService _gatewayService;
		private readonly IButtonFactory _buttonFactory;
		private readonly IDispatcherProvider _dispatcherProvider;
		private readonly IPrivacyService _privacyService;
		private readonly IRegionManager _regionManager;
		private readonly IApplicationParameters _applicationParameters;
		private readonly IButtonBoardService _buttonBoardService;
		/// <summary>
		/// Backing field for IsDialToneEnabled, written only by Initialize through the private
		/// setter.
		/// </summary>
		private bool _isDialToneEnabled;
		private readonly IRemoteControllerManager _remoteControllerManager;
		private ILogService _logService;

		public IBroadcastService BroadcastService { get; }

		public IButtonStore ButtonStore { get; }

		public ITranscriptionService TranscriptionService { get; }

		public IDeviceExclusivityService DeviceExclusivityService { get; }

		public IDynamicIntercomUserService DynamicIntercomUserService { get; }

		public ISoftLoginService SoftLoginService { get; }

		public ITraderDialPadService DialpadService { get; }

		public ICallStore CallStore { get; }

		public IApplicationSizeService ApplicationSizeService { get; }

		public ILoginDataManager LoginDataManager { get; }

		///<inheritdoc />
		public IAudioDeviceManager AudioDeviceManager { get; }

		///<inheritdoc />
		private IDynamicIntercomService _dynamicIntercomService { get; }

		/// <summary>
		/// ctr
		/// </summary>
		public ButtonPadViewModel(IGatewayService gatewayService,
			IEventAggregator eventAggregator,
			IButtonFactory buttonFactory,
			IUserPreferenceCacheService userPreferenceCacheService,
			IBroadcastService broadcastService,
			IDispatcherProvider dispatcherProvider,
			IButtonStore buttonStore,
			ITranscriptionService transcriptionService,
			IDeviceExclusivityService deviceExclusivityService,
			IPrivacyService privacyService,
			IDynamicIntercomUserService dynamicIntercomUserService,
			ISoftLoginService softLoginService,
			IRegionManager regionManager,
			IAudioDeviceManager audioDeviceManager,
			IButtonDisplayService buttonDisplayService,
			IPaginationService paginationService,
			ITraderDialPadService dialpadService,
			ICallStore callStore,
			IApplicationSizeService applicationSizeService,
			IPaginationLayoutEditService paginationLayoutEditService,
			INotificationService notificationService,
			ICdtManager cdtManager,
			IRecordingStatusService recordingStatusService,
			ILoginDataManager loginDataManager,
			IApplicationParameters applicationParameters,
			IDynamicIntercomService dynamicIntercomService,
			IRemoteControllerManager remoteControllerManager,
			IButtonBoardService buttonBoardService,
			ILogService logService)
		{
			_gatewayService = gatewayService;

			_buttonFactory = buttonFactory;
			UserPreferenceCacheService = userPreferenceCacheService;
			_dispatcherProvider = dispatcherProvider;
			_privacyService = privacyService;
			_regionManager = regionManager;
			CdtManager = cdtManager;
			RecordingStatusService = recordingStatusService;
			_applicationParameters = applicationParameters;
			ButtonDisplayService = buttonDisplayService;
			PaginationService = paginationService;
			DialpadService = dialpadService;
			CallStore = callStore;
			ApplicationSizeService = applicationSizeService;
			BroadcastService = broadcastService;
			ButtonStore = buttonStore;
			TranscriptionService = transcriptionService;
			DeviceExclusivityService = deviceExclusivityService;
			DynamicIntercomUserService = dynamicIntercomUserService;
			SoftLoginService = softLoginService;
			AudioDeviceManager = audioDeviceManager;
			NotificationService = notificationService;
			PaginationLayoutEditService = paginationLayoutEditService;
			LoginDataManager = loginDataManager;
			_dynamicIntercomService = dynamicIntercomService;
			_remoteControllerManager = remoteControllerManager;
			_buttonBoardService = buttonBoardService;
			_logService = logService;
			// The device lists are refreshed before any sync, so each SyncAudioItem call compares
			// the profile against the current input and output lists; the right handset is synced
			// only when EnableExtraDevice is set.
			RefreshDefaultDeviceCommand = new DelegateCommand(() =>
			{
				AudioDeviceManager.InputRefresh();
				AudioDeviceManager.OutputRefresh();
				//Try to sync the current device windows made - e.g. if different devices available but they have been matched back to what the profile has.
				AudioDeviceManager.AudioProfileService.SyncAudioItem(AudioDeviceManager.Microphone, AudioDeviceManager.InputDevices, AudioDeviceManager.OutputDevices);
				AudioDeviceManager.AudioProfileService.SyncAudioItem(AudioDeviceManager.LeftHandset, AudioDeviceManager.InputDevices, AudioDeviceManager.OutputDevices);
				if (AudioDeviceManager.EnableExtraDevice)
					AudioDeviceManager.AudioProfileService.SyncAudioItem(AudioDeviceManager.RightHandset, AudioDeviceManager.InputDevices, AudioDeviceManager.OutputDevices);
			});


			// The handler runs on the UI thread and queues the real login work on the dispatcher,
			// so nothing happens until a LoginCompleted event is published.
			eventAggregator.GetEvent<LoginCompleted>().Subscribe(OnLoginCompleted, ThreadOption.UIThread);
			TurnOnOffBroadcastVolumeCommand = new DelegateCommand(() =>
			{
				BroadcastService.TurnOnOffVolumeAsync();
			});
		}

		/// <summary>
		/// True unless the preferred dial-tone product is NoDialTone, so a CDT product also gives
		/// true.
		/// </summary>
		public bool IsDialToneEnabled
		{
			get => _isDialToneEnabled;
			private set => SetProperty(ref _isDialToneEnabled, value);
		}

		/// <summary>
		/// Returns an empty string when there is no preference cache or no SpkrAutoConnectVc is
		/// set; otherwise it returns the label of the first button whose C9RefNum matches that
		/// value exactly (ordinal comparison), or null when Buttons is null or nothing matches.
		/// </summary>
		public string AutoConnectButtonLabel
		{
			get
			{
				var userPreferences = UserPreferenceCacheService;
				if (userPreferences == null)
				{
					return string.Empty;
				}

				if (!string.IsNullOrEmpty(userPreferences.General.SpkrAutoConnectVc))
				{
					return ButtonStore.Buttons?.FirstOrDefault(x =>
						string.Equals(x.C9RefNum, userPreferences.General.SpkrAutoConnectVc))?.ButtonLabel;
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Performs the same preference check as AutoConnectButtonLabel, so it is true exactly when
		/// that getter would go on to search the buttons.
		/// </summary>
		public bool AutoConnectTest()
		{
			return !string.IsNullOrEmpty(UserPreferenceCacheService?.General.SpkrAutoConnectVc);
		}

		public ICommand TurnOnOffBroadcastVolumeCommand { get; }

		private void OnLoginCompleted(UserInfo a)
		{
			// Initialize is awaited before the remote controller logon, and the recording and
			// profile notifications wait a further second after that.
			_dispatcherProvider.Dispatcher.BeginInvoke(new Action(async () =>
			{
				await Initialize();

				_remoteControllerManager.OnLogOn();

				//Delay 1 second to make sure all buttons are initialized.
				await Task.Delay(TimeSpan.FromSeconds(1));
				RecordingStatusService.OnLogin();
				AudioDeviceManager.DisplaySyncResultNotification(AudioDeviceManager.MicrophoneSyncResult);
				AudioDeviceManager.AudioProfileService.AudioProfileStore.DisplaySelectedProfileNotification();
				_logService.Kpi("Exact Audio Device Profile match detected at login.");
			}));
		}

		public override void OnLoaded()
		{
			// Navigates the working region to the view registered under the name ButtonPad before
			// the base class handles the load.
			_regionManager.RequestNavigate(RegionName.WorkingRegion, new Uri($"{nameof(ButtonPad)}", UriKind.Relative));
			base.OnLoaded();
		}

		private async Task Initialize()
		{
			IsDialToneEnabled = UserPreferenceCacheService.General.DialToneProduct != DialPlanProduct.NoDialTone;

			// Buttons are read from the store only after the factory has run and pagination has
			// finished initialising.
			_buttonFactory.CreateAndSetupButtons();
			await PaginationService.InitialiseAsync();
			// A button is kept unless it implements IIntercomViewModelBase with type Cw or IC, so
			// every non-intercom button passes this filter.
			List<IButtonDialPadItem> buttons = ButtonStore.Buttons.Where(button => button is not IIntercomViewModelBase cw || (cw.IntercomType != IntercomType.Cw && cw.IntercomType != IntercomType.IC)).ToList();
			List<RingDownViewModel> ringDowns = buttons.OfType<RingDownViewModel>().ToList();

			foreach (RingDownViewModel ringDown in ringDowns)
			{
				// Ringdowns take the global mute setting with no per-button exclusion, and the two
				// last arguments are false because their subscription is done in batches below.
				ringDown.InitializeGateway(UserPreferenceCacheService.General.GlobalMute
										 , _privacyService.IsPrivacyDefaultOn
										 , false
										 , false);
			}

			// Subscribe to ringdowns in batches
			int max = Math.Min(ringDowns.Count, 600);

			// Get the first set to subscribe.
			List<RingDownViewModel> subscribedRingDowns = ringDowns.Take(max).ToList();

			// At most 600 ringdowns go to batch subscription; with 750 ringdowns max is 600 and
			// the first 600 in store order are grouped.
			if (subscribedRingDowns.Count > 0)
			{
				// Batch Subscribe the same Mode Recorded categories of ring downs.
				foreach (IGrouping<bool, RingDownViewModel> group in subscribedRingDowns.GroupBy(r => r.InitiallyRecorded))
				{
					bool recordedMode = group.Key;
					// There is one gateway call per InitiallyRecorded value, so at most two calls;
					// each item is built with recorded false and an empty queue device, and the
					// group's mode is passed separately.
					this._gatewayService.SubscribeMultipleRingdowns(
						group.Select(r => r.ToBatchSubscribeItem(recorded: false, queueDevice: ""))
							 .ToList()
						, recordedMode);
				}
			}

			if (UserPreferenceCacheService.General.EnableFirmLine)
			{
				// The incoming-call device enum is passed to the gateway as its integer value.
				_gatewayService.SetFirmLineDefaultAudioDevice((int)AudioDeviceManager.IncomingCallDevice);
			}

			var subscribeOpt = UserPreferenceCacheService.General.EnableSubscribeOpt;
			// With throttling on, shoutdowns are connected one at a time on a separate task with a
			// 1.5 second pause after each, so 20 shoutdowns take about 30 seconds; Initialize does
			// not wait for this and carries on with intercoms straight away.
			if (UserPreferenceCacheService.General.EnableButtonThrottle)
			{
				//Do not batch subscribe, do the throtte way as before.
				// Inline task "Launch and forget"...
				Task.Factory.StartNew(() =>
				{
					// ...that blocks thread #2 with a delay...
					foreach (ShoutDownViewModel viewModel in buttons.OfType<ShoutDownViewModel>())
					{
						// Here mute applies only when global mute is on and the button is not
						// excluded from it.
						viewModel.InitializeGateway(UserPreferenceCacheService.General.GlobalMute && !viewModel.Button.GlobalMuteExcluded,
							_privacyService.IsPrivacyDefaultOn,
							UserPreferenceCacheService.General.AudioHistoryEnableShoutdowns,
							true);
						Thread.Sleep(1500);
					}
				});
			}
			else
			{
				List<ShoutDownViewModel> shoutDowns = buttons.OfType<ShoutDownViewModel>().ToList();
				foreach (ShoutDownViewModel viewModel in shoutDowns)
				{
					// The last argument is the opposite of subscribeOpt, so buttons are subscribed
					// one by one only when no batch subscription follows.
					viewModel.InitializeGateway(UserPreferenceCacheService.General.GlobalMute && !viewModel.Button.GlobalMuteExcluded,
						_privacyService.IsPrivacyDefaultOn,
						UserPreferenceCacheService.General.AudioHistoryEnableShoutdowns,
						!subscribeOpt);
				}

				//Now Batch Subscribe
				if (subscribeOpt)
				{
					// Batch Subscribe the same devices of Shoutdowns - where device, mute and recorded are all the same.
					foreach (var group in shoutDowns.GroupBy(x =>
								( mute: UserPreferenceCacheService.General.GlobalMute && !x.Button.GlobalMuteExcluded
								, recorded: x.InitiallyRecorded
								, device: x.AudioDeviceSelected.ToAudioDeviceTarget(AudioDeviceManager.IncomingCallDevice)
								)))
					{
						// There is one SubscribeMultipleShoutdowns call per distinct mute,
						// recorded and device combination; with global mute on and some buttons
						// excluded, those buttons fall into a separate group even when they share
						// a device.
						var (mute,recorded, device) = group.Key;
						this._gatewayService.SubscribeMultipleShoutdowns(
							group.Select(r => r.ToBatchSubscribeItem(recordingMode: UserPreferenceCacheService.General.AudioHistoryEnableShoutdowns))
								 .ToList()
							, mute: mute, (int)device, recorded: recorded);
					}
				}
			}

			List<IntercomViewModel> intercomViewModels = buttons.OfType<IntercomViewModel>().ToList();
			// Intercoms use the separate IntercomMute preference and ignore global mute and
			// per-button exclusion.
			bool intercomMute = UserPreferenceCacheService.General.IntercomMute;
			foreach (IntercomViewModel intercom in intercomViewModels)
			{
				intercom.InitializeGateway(intercomMute,
                    _privacyService.IsPrivacyDefaultOn,
                    UserPreferenceCacheService.General.AudioHistoryEnableIntercoms,
					!subscribeOpt);
			}

			if (subscribeOpt)
			{
				// Batch Subscribe the same devices of Intercoms - where mute and recorded are all the same.
				foreach (IGrouping<bool, IntercomViewModel> group in intercomViewModels.GroupBy(x => x.InitiallyRecorded))
				{
					bool recorded = group.Key;
					// As with ringdowns, there are at most two calls, split by InitiallyRecorded,
					// each carrying the shared intercom mute flag.
					this._gatewayService.SubscribeMultipleIntercoms(
						group.Select(r => r.ToBatchSubscribeItem(recordingMode: UserPreferenceCacheService.General.AudioHistoryEnableIntercoms))
							 .ToList()
						, intercomMute, recorded);
				}
			}

			//Initialise Non-multicast hoots seperately as there is no Batch subscribe
			foreach (NonMultiCastHootViewModel viewModel in buttons.OfType<NonMultiCastHootViewModel>())
			{
				// Hoots always pass true as the last argument because no batch call follows for
				// them.
				viewModel.InitializeGateway(UserPreferenceCacheService.General.GlobalMute && !viewModel.Button.GlobalMuteExcluded,
					_privacyService.IsPrivacyDefaultOn,
					false,
					true);
			}

			//Initialise TV Audio seperately as there is no Batch subscribe
			foreach (TvAudioViewModel viewModel in buttons.OfType<TvAudioViewModel>())
			{
				// TV audio buttons are initialised without any gateway, mute or privacy arguments.
				viewModel.Initialize();
			}

			if (DynamicIntercomUserService.DynamicIntercomEnabled)
			{
				_dynamicIntercomService.SetupRejoin();
			}

			// For the CDT dial-tone product, extensions are subscribed first and then the CDT
			// state is refreshed on the button board.
			if (UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Cdt)
			{
				CdtManager.SubscribeToExtensions();
				_buttonBoardService.RefreshCdt();
			}
			// Selected is set only after every initialisation step above has been reached.
			Selected = true;
		}

		public IButtonDisplayService ButtonDisplayService { get; }

		public IPaginationService PaginationService { get; }

		public IPaginationLayoutEditService PaginationLayoutEditService { get; }

		public INotificationService NotificationService { get; }

		public IUserPreferenceCacheService UserPreferenceCacheService { get; }

		public ICdtManager CdtManager { get; }

		public ICommand RefreshDefaultDeviceCommand { get; }

		public IRecordingStatusService RecordingStatusService { get; }

	}
}
