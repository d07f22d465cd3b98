/*
 * Drives the call history flyout. It keeps the call-type filter selection in step with
 * ICallHistoryService and the divert toggles for two kinds of extension: ordinary ones through
 * IExtensionService and cloud dial tone ones through ICdtManager. LoginCompleted trims the call
 * types to the user's dial tone product, and CloseCallHistory closes the flyout when it is open.
 * OnLoaded and OnUnloaded mark the history as open or closed and attach or detach the
 * extension-registration handler, so they must alternate. The divert flags are shared state:
 * command handlers and manager events recompute them after each divert attempt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using MineTra.Contracts;
using DalbeDex.Common.Components.Services.ExtensionServices;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Events;
using DrameNix.Contracts;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System.Windows.Input;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Notifications;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.Pbx;
using QuabeVia.Components.VoiceRecording;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallHistory
{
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
        private CallHistoryTab _visibleTab;
        private int _noOfMissedCalls;
        private IExtensionService _extensionService;
        private bool _isAllExtensionsDiverting;
        private bool _anyExtensionsDivertible;
        private ICdtManager _cdtManager;
        private bool _isAllCdtExtensionsDiverting;
        private bool _anyCdtExtensionDiverting;
        private bool _anyCdtExtensionsDivertible;
        private bool _showExtensionFilterBox;
        /// <summary>
        /// Set at login from the user's DialToneProduct and read only there, to decide whether the
        /// CloudDialTone and CloudToCloud call types stay available.
        /// </summary>
        private bool _isCdtEnabled;
        private bool _isC2cEnabled;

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
            // UIThread delivery matters here because both handlers change bindable properties and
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
            // Stays subscribed for the object's lifetime, so the three CDT flags are recomputed
            // whenever the manager reports a divert change, even while the view is unloaded.
            CdtManager.OnCdtExtDivertStatusChanged += RefreshAllCdtExtensionsDiverting;
            RecordingStatusService = recordingStatusService;
            CallHistoryCallTypes = new ObservableCollection<string>();
            // Lists the description text of every call type except All, in the enum's declared
            // order; these strings serve as both display items and filter keys.
            foreach (CallHistoryCallType enumItems in Enum.GetValues(typeof(CallHistoryCallType)))
            {
                if (enumItems != CallHistoryCallType.All)
                {
                    CallHistoryCallTypes.Add(GetDescription(enumItems));
                }
            }
            ClearHistoryCommand = new DelegateCommand(() => { CallHistoryService.Clear(false); });
            SearchCommand = new DelegateCommand(() => { CallHistoryService.OnSearch(); });
            RedialCommand = new DelegateCommand<ICallHistoryEntry>(OnRedial);
            SetDivertCommand = new DelegateCommand<IExtension>(SetDivert);
            SetAllDivertCommand = new DelegateCommand(SetAllDivert);
            // The async lambdas start the divert work and return to the command at once, without
            // waiting for it to finish.
            SetCdtDivertCommand = new DelegateCommand<long?>(async id => await SetCdtDivert(id));
            SetAllCdtDivertCommand = new DelegateCommand(async () => await SetAllCdtDivert());
            SetCdtDivertTargetCommand = new DelegateCommand<ICdtExtensionViewModel>((extensionVm) => { SetCdtDivertTarget(extensionVm); });
            ResetFilterCommand = new DelegateCommand(ResetFilter);

            // Starts with every listed call type selected; the change handler is attached after
            // this copy, so the initial fill is not sent to the service.
            SelectedItems = new ObservableCollection<string>(CallHistoryCallTypes);
            SelectedItems.CollectionChanged += OnSelectedItemsChanged;
            // Written straight to the field, so no change notification is raised during
            // construction.
            _showExtensionFilterBox = SelectedItems.Contains(GetDescription(CallHistoryCallType.CloudDialTone));
        }

        /// <summary>
        /// Restores the default filter: no search text, status All, every call type still listed
        /// and every known extension. Call types removed at login stay out because they are no
        /// longer in CallHistoryCallTypes. Clear raises a Reset notification, which reaches the
        /// service through OnSelectedItemsChanged, along with any notifications that AddRange
        /// raises.
        /// </summary>
        private void ResetFilter()
        {
            CallHistoryService.SearchText = string.Empty;
            CallHistoryService.SelectedCallHistoryStatus = CallHistoryStatus.All;
            SelectedItems.Clear();
            SelectedItems.AddRange(CallHistoryCallTypes);
            CallHistoryService.SelectedExtensionNumbers.Clear();
            CallHistoryService.SelectedExtensionNumbers.AddRange(CallHistoryService.Extensions);
        }

        public bool ShowExtensionFilterBox
        {
            get => _showExtensionFilterBox;
            set => SetProperty(ref _showExtensionFilterBox, value);
        }
        /// <summary>
        /// Passes the raw change arguments to the service so it can refilter, then shows the
        /// extension filter box only while the CloudDialTone type is selected.
        /// </summary>
        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CallHistoryService.OnCallTypeFilterChanged(e);
            ShowExtensionFilterBox = SelectedItems.Contains(GetDescription(CallHistoryCallType.CloudDialTone));
        }
        /// <summary>
        /// Reads the DescriptionAttribute on the enum member through reflection and falls back to
        /// the member's identifier when the attribute is absent. The exact strings matter, because
        /// Contains and Remove elsewhere match on them.
        /// </summary>
        private static string GetDescription(Enum e)
        {
            var attributesArray = (DescriptionAttribute[])e.GetType().GetField(e.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributesArray.Length > 0)
            {
                return attributesArray[0].Description;
            }
            return e.ToString();
        }

        /// <summary>
        /// Attached only between OnLoaded and OnUnloaded.
        /// </summary>
        private void OnExtensionRegistered(List<IExtension> obj)
        {
            RefreshAllExtensionsDiverting();
        }

        /// <summary>
        /// The string argument is ignored; CloseFlyout is published only while the service reports
        /// the history as open, a flag that OnLoaded and OnUnloaded maintain.
        /// </summary>
        private void Close(string s)
        {
            if (CallHistoryService.IsCallHistoryOpened)
            {
                _eventAggregator.GetEvent<CloseFlyout>().Publish(FlyoutLocation.CallHistory);
            }
        }

        public ObservableCollection<string> CallHistoryCallTypes { get; }
        public IPlaybackService PlaybackService { get; }

        public ICallHistoryService CallHistoryService { get; }

        public bool AudioHistoryEnabled
        {
            get => _audioHistoryEnabled;
            set => SetProperty(ref _audioHistoryEnabled, value);
        }

        public ICommand ResetFilterCommand {get;}

        /// <summary>
        /// SetProperty returns true only on an actual change, so re-selecting the same tab does
        /// nothing. Switching to AllCallHistory resets the unseen count and reads it back into the
        /// badge.
        /// </summary>
        public CallHistoryTab VisibleTab
        {
            get => _visibleTab;
            set
            {
                if (SetProperty(ref _visibleTab, value))
                {
                    if (value == CallHistoryTab.AllCallHistory)
                    {
                        CallHistoryService.ResetUnseenCallHistoryCount();
                        NoOfMissedCalls = CallHistoryService.GetUnseenCallHistoryCount();
                    }
                }
            }
        }


        public int NoOfMissedCalls
        {
            get => _noOfMissedCalls;
            set => SetProperty(ref _noOfMissedCalls, value);
        }

        public IExtensionService ExtensionService
        {
            get => _extensionService;
            set => SetProperty(ref _extensionService, value);
        }
        public ICdtManager CdtManager
        {
            get => _cdtManager;
            set => SetProperty(ref _cdtManager, value);
        }

        public IRecordingStatusService RecordingStatusService { get; }
        public ISpeedDialExtensionManagerFactory SpeedDialExtensionManagerFactory { get; }

        public bool AllExtensionsDiverting
        {
            get => _isAllExtensionsDiverting;
            set => SetProperty(ref _isAllExtensionsDiverting, value);
        }

        public bool AnyCdtExtensionDiverting
        {
            get => _anyCdtExtensionDiverting;
            set => SetProperty(ref _anyCdtExtensionDiverting, value);
        }

        public bool AllCdtExtensionsDiverting
        {
            get => _isAllCdtExtensionsDiverting;
            set => SetProperty(ref _isAllCdtExtensionsDiverting, value);
        }

        public bool AnyExtensionsDivertible
        {
            get => _anyExtensionsDivertible;
            set => SetProperty(ref _anyExtensionsDivertible, value);
        }

        public bool AnyCdtExtensionsDivertible
        {
            get => _anyCdtExtensionsDivertible;
            set => SetProperty(ref _anyCdtExtensionsDivertible, value);
        }

        public ObservableCollection<string> SelectedItems { get; set; }
        public ICommand RedialCommand { get; }
        public ICommand ClearHistoryCommand { get; private set; }
        public ICommand CloseCommand { get; set; }
        public ICommand SearchCommand { get; set; }
        public ICommand SetDivertCommand { get; }
        public ICommand SetAllDivertCommand { get; }
        public ICommand SetCdtDivertCommand { get; }
        public ICommand SetAllCdtDivertCommand { get; }
        public ICommand SetCdtDivertTargetCommand { get; }

        /// <summary>
        /// DialToneProduct is a single value, so at most one of CloudDialTone and CloudToCloud
        /// survives. Removing a type from SelectedItems raises OnSelectedItemsChanged, which
        /// updates the service filter and can hide the extension box. On a later login, Remove on
        /// an already removed string just returns false.
        /// </summary>
        private void OnLoginCompleted(UserInfo a)
        {
            AudioHistoryEnabled = _userPreferenceCacheService.General.AudioHistoryEnable;
            _isCdtEnabled = _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CloudDialTone;
            _isC2cEnabled = _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CloudToCloud;
            if (!_isCdtEnabled)
            {
                var type = GetDescription(CallHistoryCallType.CloudDialTone);
                CallHistoryCallTypes.Remove(type);
                SelectedItems.Remove(type);
            }

            if (!_isC2cEnabled)
            {
                var type = GetDescription(CallHistoryCallType.CloudToCloud);
                CallHistoryCallTypes.Remove(type);
                SelectedItems.Remove(type);
            }

            if (AudioHistoryEnabled)
            {
                // Runs on a thread-pool task so that starting audio history does not hold up the
                // UI thread.
                Task.Factory.StartNew(() => _audioControl.PlayAudioHistory(PlayAudioHistoryFunc.EnableDisable, 0));
            }
        }

        /// <summary>
        /// Only does work in CloudDialTone extension mode: it waits for the manager to load divert
        /// statuses and then recomputes the CDT flags from them.
        /// </summary>
        public async Task LoadExtensionDivertStatusesAsync()
        {
            if(SpeedDialExtensionManagerFactory.ExtensionMode == ExtensionMode.CloudDialTone)
            {
                await _cdtManager.LoadExtensionDivertStatus();
                RefreshAllCdtExtensionsDiverting();
            }
        }

        /// <summary>
        /// CloseCommand is settable and may be unset, in which case the redial still happens and
        /// nothing is closed.
        /// </summary>
        private void OnRedial(ICallHistoryEntry entry)
        {
            CallHistoryService.OnRedial(entry, InvokeSource.CallHistory);
            CloseCommand?.Execute(null);
        }

        /// <summary>
        /// Requests the state currently held in extension.IsDiverted. On success the aggregate
        /// flags are recomputed. On failure IsDiverting is cleared and an alert naming the
        /// extension's display name and number is published.
        /// </summary>
        private void SetDivert(IExtension extension)
        {
            var result = ExtensionService.TryDivertExtension(extension.Number, extension.IsDiverted);
            if (result)
            {
                RefreshAllExtensionsDiverting();
                return; //Success
            }
            extension.IsDiverting = false;
            _notificationService.Publish($"Extension {extension.DisplayName} - {extension.Number}: failed to change divert status", NotificationLevel.Alert, true);
        }

        /// <summary>
        /// Applies the value of AllExtensionsDiverting to each extension that is both divertible
        /// and divertible by you. A failure does not stop the loop: with three such extensions and
        /// one failure, two get IsDiverting set and a single alert follows. The final refresh
        /// recomputes the flags from IsDiverted.
        /// </summary>
        private void SetAllDivert()
        {
            var hasError = false;
            var setTo = AllExtensionsDiverting;
            var divertableExtensions = ExtensionService.UserExtensions.Where(x => x.IsDivertible && x.IsDivertibleByYou);

            foreach (var extension in divertableExtensions)
            {
                var result = ExtensionService.TryDivertExtension(extension.Number, setTo);
                if (result)
                {
                    extension.IsDiverting = setTo;
                    continue;
                }
                hasError = true;
            }
            if (hasError)
            {
                _notificationService.Publish("Error while toggling divert status of all extensions", NotificationLevel.Alert, true);
            }
            RefreshAllExtensionsDiverting();
        }

        /// <summary>
        /// Acts only when the extension is currently diverted: it saves the chosen target and then
        /// re-applies the divert for that extension id.
        /// </summary>
        private async Task SetCdtDivertTarget(ICdtExtensionViewModel extVm)
        {
            if (extVm.DivertStatus == true)
            {
                await _cdtManager.SaveCdtDivertTarget(extVm);
                await SetCdtDivert(extVm.ExtensionId);
                _logService.Kpi($"Divert Target changed from Trader");
            }
        }

        /// <summary>
        /// Calls Value on the id, so a null id throws InvalidOperationException. The flags are
        /// refreshed before the divert and again if it fails. The target is saved only when the
        /// extension is found, offers more than one target and has a target different from its
        /// previous one. needsSaving then flips to mean that the save failed, which triggers
        /// another refresh.
        /// </summary>
        private async Task SetCdtDivert(long? extensionId)
        {
            RefreshAllCdtExtensionsDiverting();
            
            var result = await _cdtManager.DivertExtension(extensionId.Value);
            if (!result)
            {
                RefreshAllCdtExtensionsDiverting();
            }
            var cdtExtensionVm = _cdtManager.Extensions.FirstOrDefault(x => x.ExtensionId == extensionId);
            var needsSaving = cdtExtensionVm != null && cdtExtensionVm.DivertTargetList.Count > 1 && !cdtExtensionVm.DivertTarget.Equals(cdtExtensionVm.PreviousDivertTarget);
            if(needsSaving)
            {
               needsSaving = !await _cdtManager.SaveCdtDivertTarget(cdtExtensionVm);
            }

            if(needsSaving)
            {
                RefreshAllCdtExtensionsDiverting();
            }
        }

        /// <summary>
        /// Passes the current AnyCdtExtensionDiverting value to the manager and recomputes the CDT
        /// flags after the call completes.
        /// </summary>
        private async Task SetAllCdtDivert()
        {
            await _cdtManager.DivertAllExtensions(AnyCdtExtensionDiverting);
            RefreshAllCdtExtensionsDiverting();
        }
        /// <summary>
        /// All on an empty sequence is true, so with no divertible extensions
        /// AllExtensionsDiverting is true. The divert icon reflects any diverted extension,
        /// including ones that are not divertible.
        /// </summary>
        private void RefreshAllExtensionsDiverting()
        {
            AllExtensionsDiverting = ExtensionService.UserExtensions.Where(x => x.IsDivertible).All(e => e.IsDiverted);
            _pbxManager.UseDivertIcon = ExtensionService.UserExtensions.Any(e => e.IsDiverted);
        }

        /// <summary>
        /// DefaultIfEmpty inserts one null when no extension has Divert set, and the null check
        /// turns that into false. Unlike the ordinary flag, no divertible CDT extensions means
        /// AllCdtExtensionsDiverting is false; with two divertible extensions and one diverted, it
        /// is false while AnyCdtExtensionDiverting is true.
        /// </summary>
        private void RefreshAllCdtExtensionsDiverting()
        {
            AnyCdtExtensionsDivertible = _cdtManager.Extensions.Any(x => x.Divert);
            AllCdtExtensionsDiverting = _cdtManager.Extensions.Where(x => x.Divert).DefaultIfEmpty().All(x => x != null && x.DivertStatus);
            AnyCdtExtensionDiverting = _cdtManager.Extensions.Any(x => x.Divert && x.DivertStatus);
        }
        /// <summary>
        /// Stops audio history only if it was enabled, clearing the flag first so that a repeated
        /// log-off does not stop it again.
        /// </summary>
        public void OnLogOff()
        {
            if (AudioHistoryEnabled)
            {
                AudioHistoryEnabled = false;
                _audioControl.PlayAudioHistory(PlayAudioHistoryFunc.Stop, 1);
            }
        }

        /// <summary>
        /// Recomputes the ordinary and CDT diverting flags inline with the same formulas as the
        /// refresh methods. AnyExtensionsDivertible is set only here and also requires
        /// IsDivertibleByYou. The registration handler is added on every call, so a second load
        /// without an unload would attach it twice.
        /// </summary>
        public override void OnLoaded()
        {
            _regionManager.RequestNavigate(RegionName.WorkingRegion,  new Uri("CallHistoryView",UriKind.Relative));
            CallHistoryService.IsCallHistoryOpened = true;
            CallHistoryService.RefreshCanAdd();
            NoOfMissedCalls = CallHistoryService.GetUnseenCallHistoryCount();
            AllExtensionsDiverting = ExtensionService.UserExtensions.Where(x => x.IsDivertible).All(e => e.IsDiverted);
            AnyCdtExtensionDiverting = _cdtManager.Extensions.Any(x => x.Divert && x.DivertStatus);
            AnyExtensionsDivertible = ExtensionService.UserExtensions.Any(x => x.IsDivertible && x.IsDivertibleByYou);
            _extensionService.RegisteredExtensions += OnExtensionRegistered;
            base.OnLoaded();
        }

        /// <summary>
        /// Resets only the status filter to All; the search text and the call-type selection are
        /// kept for the next opening. Playback is stopped and the handler added in OnLoaded is
        /// removed.
        /// </summary>
        public override bool OnUnloaded()
        {
            CallHistoryService.IsCallHistoryOpened = false;
            PlaybackService.Stop(true);
            CallHistoryService.SelectedCallHistoryStatus = CallHistoryStatus.All;
            NoOfMissedCalls = CallHistoryService.GetUnseenCallHistoryCount();
            _extensionService.RegisteredExtensions -= OnExtensionRegistered;
            return base.OnUnloaded();
        }
    }
}
