/*
 * Keeps the in-memory list of recent calls that the call history view shows, fed by
 * state-transition callbacks for cloud dial tone, SIP and group dynamic intercom, ring-down,
 * shout-down, hoot and intercom calls, and by StartCall and LogCall for calls built elsewhere. A
 * call in progress is tracked in _currentEntry by its reference string. Later transitions look the
 * entry up, change it and pass it to UpdateHistoryEntry, which moves it to index 0 of Entries on
 * the dispatcher thread, holds the 200 cap and mirrors it to _cloudHubService. Setup loads the
 * stored history and starts a loop that posts the list back when it changed since the last save;
 * OnLogOff stops the loop, saves once more and clears locally. OnFilter combines search text,
 * selected call types, status and, for dial-tone calls, selected extensions, and every change to
 * those raises RefreshFilterEvent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using C9CallTypes.Intercom.CallHistory;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Intercom.Services;
using C9CallTypes.Intercom.Services.UserService;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Common.PartialSave;
using DrameNix.Contracts.Contacts;
using C9StateMachine;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Search;
using Google.Protobuf;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Mvvm;

namespace QuabeVia.Components.CallHistory
{
    /// <summary>
    /// Filter state is exposed through Prism's BindableBase; SetProperty raises PropertyChanged
    /// only when the new value differs from the stored one.
    /// </summary>
    public class CallHistoryService : BindableBase, ICallHistoryService, IDisposable
    {
        /// <summary>
        /// Calls still in progress, keyed by their reference string. The same object sits in
        /// Entries, so changing it here changes the row in the list. An entry is added when its
        /// call starts and removed when it ends, is missed or is removed. The constructor assigns a
        /// ConcurrentDictionary because the transition handlers read and write it from callers off
        /// the dispatcher.
        /// </summary>
        private readonly IDictionary<string, ICallHistoryEntry> _currentEntry;
        private readonly ILogService _logService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IRestCallService _restCallService;
        private readonly IProtobufService _protobufService;
        private readonly IContactsRepository _contactsRepository;
        private readonly IPbxManager _pbxManager;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IDynamicIntercomUserService _dynamicIntercomUserService;
        /// <summary>
        /// Pulses true while the history view is open and an entry is being added; a follow-up
        /// dispatcher action sets it back to false.
        /// </summary>
        private bool _notify;
        private bool _displayClearHistoryBtn;
        private bool _isSearching;
        private readonly ISearchHelper _searchHelper;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private readonly ICallHistoryRedialService _callHistoryRedialService;
        private readonly ILoginDataManager _loginDataManager;
        private readonly ISoftLoginService _softLoginService;
        private readonly IButtonStore _buttonStore;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ITaskFactory _taskFactory;
        private readonly ICloudHubService _cloudHubService;
        /// <summary>
        /// Replaced by each Setup call and cancelled by OnLogOff to end the periodic save loop held
        /// in _updateCallHistoryTask.
        /// </summary>
        private CancellationTokenSource _callHistoryUpdaterCancellationTokenSource;
        private Task _updateCallHistoryTask;
        /// <summary>
        /// ShouldUpdateCallHistory compares these two. _entriesLastUpdated is stamped on every
        /// Entries change, and _entriesLastSaved only after a successful bulk post. OnLogOff resets
        /// both to null.
        /// </summary>
        private DateTime? _entriesLastUpdated;
        private DateTime? _entriesLastSaved;
        /// <summary>
        /// Identifies the call history record for the load in Setup and the delete in
        /// DeleteCallHistory; the bulk save builds its own set with a different cmd.
        /// </summary>
        private readonly Dictionary<string, string> _callHistoryParameters;

        /// <summary>
        /// Raised through RefreshUnseenCallHistory on the dispatcher when a call finishes or the
        /// list is cleared.
        /// </summary>
        public event EventHandler RefreshUnseenCallHistoryEvent;
        /// <summary>
        /// Tells the view to run OnFilter again over Entries.
        /// </summary>
        public event EventHandler RefreshFilterEvent;

        /// <summary>
        /// Upper bound on Entries. HandleHistoryLimit enforces it before each insert and
        /// MapToEntries enforces it on load.
        /// </summary>
        private const int CallHistoryLimit = 200;
        /// <summary>
        /// Holds the Description text of CallHistoryCallType members, not the enum values, so every
        /// check goes through GetDescription or GetEnumValueFromDescription.
        /// </summary>
        private ObservableCollection<string> _selectedCallTypes;
        private CallHistoryStatus _selectedCallHistoryStatus;
        /// <summary>
        /// _extensions lists the distinct formatted extension numbers seen on dial-tone entries.
        /// _selectedExtensionNumbers is the subset that OnExtensionFilter lets through.
        /// </summary>
        private ObservableCollection<string> _extensions;
        private ObservableCollection<string> _selectedExtensionNumbers;

        /// <summary>
        /// Records the extension of a dial-tone entry so it can be offered as a filter choice.
        /// Entries of other types, and entries with no extension number, are ignored. Adding to
        /// Extensions fires ExtensionsCollectionChanged, which also selects the new extension, so
        /// calls on a newly seen extension stay visible.
        /// </summary>
        private void AddCdtEntryToVisibleExtensions(ICallHistoryEntry entry)
        {
            if (entry.CallType == CallType.CloudDialTone && !string.IsNullOrEmpty(entry.ExtensionNumber))
            {
                string extNum = FormatExtensionNumber(entry.ExtensionNumber);

                // Keeps Extensions distinct. For example, "4100x2" and "4100x3" both format to
                // "4100", so only the first of them adds it.
                if (Extensions.Contains(extNum))
                {
                    return;
                }

                // Extensions is changed on the dispatcher thread, as its other changes in this
                // class are. The add runs inline when already on that thread and is queued
                // otherwise.
                if (_dispatcherProvider.Dispatcher.CheckAccess())
                {
                    Extensions.Add(extNum);
                }
                else
                {
                    _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => { Extensions.Add(extNum); }));
                }
            }
        }

        /// <summary>
        /// Called only from UpdateHistoryEntry, inside its dispatcher action, just before an entry
        /// is inserted at the top. It throws when called off the dispatcher because it changes
        /// Entries.
        /// </summary>
        private void HandleHistoryLimit()
        {
            if (!_dispatcherProvider.Dispatcher.CheckAccess())
            {
                throw new Exception("must be invoked from dispatcher");
            }

            // Newest entries sit at index 0, so Last() and index CallHistoryLimit - 1 (199) both
            // name the oldest row. That row is dropped from the cloud hub store and from Entries,
            // and the insert that follows brings the count back to 200.
            if (Entries.Count == CallHistoryLimit)
            {
                // call the cloudhub service to remove this record from the database
                _cloudHubService.RemoveCallHistoryEntry(Entries.Last(), false);
                Entries.RemoveAt(CallHistoryLimit - 1);
            }

            // when fetching call history, it strips out any trailing extension/station number, meaning what you get from the call
            // history may not directly match up to what's in our extensions list - so here we reformat based on just the extension number,
            // meaning we always have the code that compares the two (callhistory vs cdt extensions) as a direct comparison only, instead of extra logic to handle
            // all the edge cases that exist because of how a device registers and how it's treated by the call history
            //
            // note that if there's more than one possible match, if multiple devices are registered for the same ext id, it just merges those all into OUR ext list
        }
        /// <summary>
        /// Removes a trailing lowercase "x" followed by digits. For example, "4100x2" becomes
        /// "4100", "4100" is unchanged and "x12" becomes empty. Regex.Replace throws
        /// ArgumentNullException for a null input, so callers must pass a non-null extension.
        /// </summary>
        private static string FormatExtensionNumber(string extNum)
        {
            return Regex.Replace(extNum, @"x\d+$", "");
        }

        /// <summary>
        /// Looks up the enum member's field by name through reflection and returns its
        /// [Description] text, falling back to the member name when it has none. The constructor
        /// and OnCallTypeFilter use it to produce the strings stored in _selectedCallTypes.
        /// </summary>
        private static string GetDescription(Enum value)
        {
            var attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length != 0)
            {
                return attributes[0].Description;
            }

            return value.ToString();
        }

        /// <summary>
        /// Reverse of GetDescription, scanning the fields of T in order. A member that has a
        /// [Description] matches only its description text, not its name; a member without one
        /// matches by name.
        /// </summary>
        private static T GetEnumValueFromDescription<T>(string description) where T : Enum
        {
            foreach (FieldInfo field in typeof(T).GetFields())
            {
                if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                    {
                        return (T)field.GetValue(null);
                    }
                }
                else if (field.Name == description)
                {
                    return (T)field.GetValue(null);
                }
            }

            // No match yields the enum's zero value, so an unknown string maps to whichever member
            // has value 0 instead of failing.
            return default(T);
        }

        /// <summary>
        /// Starts empty rather than null, so OnSearch and OnFilter always pass a string to
        /// ApplyFilterRules.
        /// </summary>
        private string _searchText = string.Empty;

        /// <summary>
        /// Stores the services, then builds the collections in dependency order. Entries gets its
        /// change handler first. Every concrete call type is pre-selected. SelectedExtensionNumbers
        /// is created before any extension can be added, because ExtensionsCollectionChanged reads
        /// it; Extensions is still empty at that point, so no add happens in between.
        /// </summary>
        public CallHistoryService(ILogService logService, IDispatcherProvider dispatcherProvider,
                                    IRestCallService restCallService, IProtobufService protobufService,
                                    IContactsRepository contactsRepository,
                                    IPbxManager pbxManager, IAudioDeviceManager audioDeviceManager,
                                    IDynamicIntercomUserService dynamicIntercomUserService, ISearchHelper searchHelper,
                                    IEventAggregator eventAggregator, IDynamicIntercomService dynamicIntercomService,
                                    ICallHistoryRedialService callHistoryRedialService, ILoginDataManager loginDataManager,
                                    ISoftLoginService softLoginService, IButtonStore buttonStore, IUserPreferenceCacheService userPreferenceCacheService, ITaskFactory taskFactory, ICloudHubService cloudHubService)
        {
            _logService = logService;
            _dynamicIntercomUserService = dynamicIntercomUserService;
            _audioDeviceManager = audioDeviceManager;
            _pbxManager = pbxManager;
            _contactsRepository = contactsRepository;
            _dispatcherProvider = dispatcherProvider;
            _restCallService = restCallService;
            _protobufService = protobufService;
            _callHistoryRedialService = callHistoryRedialService;
            _buttonStore = buttonStore;
            _userPreferenceCacheService = userPreferenceCacheService;
            _taskFactory = taskFactory;

            // EntriesCollectionChanged is attached here once; Entries has no setter, so the
            // handler stays on this collection for the service's lifetime.
            Entries = new ObservableCollection<ICallHistoryEntry>();
            Entries.CollectionChanged += EntriesCollectionChanged;

            _currentEntry = new ConcurrentDictionary<string, ICallHistoryEntry>();
            _searchHelper = searchHelper;
            _eventAggregator = eventAggregator;
            _dynamicIntercomService = dynamicIntercomService;
            _loginDataManager = loginDataManager;
            _softLoginService = softLoginService;
            _buttonStore = buttonStore;
            _selectedCallTypes = new ObservableCollection<string>();
            _cloudHubService = cloudHubService;
            // Every member except All is selected, so a fresh filter shows every kind of call. All
            // is skipped so the list holds individual types only.
            foreach (var item in Enum.GetValues(typeof(CallHistoryCallType)))
            {
                if (((CallHistoryCallType)item) == CallHistoryCallType.All)
                {
                    continue;
                }

                _selectedCallTypes.Add(GetDescription((Enum)item));
            }

            Extensions = new ObservableCollection<string>();
            Extensions.CollectionChanged += ExtensionsCollectionChanged;

            // A separate collection that starts as a copy of the empty Extensions.
            // ExtensionsCollectionChanged keeps it in step from then on.
            SelectedExtensionNumbers = new ObservableCollection<string>(Extensions);
            SelectedExtensionNumbers.CollectionChanged += SelectedExtensionNumbersCollectionChanged;

            // The same two parameters serve the GET in Setup and the DELETE in DeleteCallHistory.
            _callHistoryParameters = new Dictionary<string, string>
                {
                    { "cmd", "callHistoryProtoRecord" },
                    { "action", "callhistory" }
                };
        }

        /// <summary>
        /// Fires for user changes and for the adds and removes that ExtensionsCollectionChanged
        /// makes, so each one causes a re-filter.
        /// </summary>
        private void SelectedExtensionNumbersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("SelectedExtensionNumbers");
            RefreshFilterEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Keeps SelectedExtensionNumbers in step with Extensions: new extensions become selected
        /// and removed ones are deselected. A Reset, which Extensions.Clear raises in Clear,
        /// matches neither case, so Clear empties SelectedExtensionNumbers itself.
        /// </summary>
        private void ExtensionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (string item in e.NewItems)
                    {
                        if (!SelectedExtensionNumbers.Contains(item))
                        {
                            SelectedExtensionNumbers.Add(item);
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (string item in e.OldItems)
                    {
                        if (SelectedExtensionNumbers.Contains(item))
                        {
                            SelectedExtensionNumbers.Remove(item);
                        }
                    }

                    break;
            }

            // Raised for every action, Reset included, so the view re-filters even when the
            // selection didn't change.
            RefreshFilterEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Newest first, because UpdateHistoryEntry inserts at index 0. Every change this class
        /// makes to it runs on the dispatcher thread, and EntriesCollectionChanged fires for each
        /// one.
        /// </summary>
        public ObservableCollection<ICallHistoryEntry> Entries { get; }

        public ObservableCollection<string> SelectedCallTypes
        {
            get { return _selectedCallTypes; }
            set
            {
                // Replacing the collection re-filters. OnCallTypeFilter reads _selectedCallTypes
                // directly, so it sees the new collection at once.
                if (SetProperty(ref _selectedCallTypes, value))
                {
                    RaisePropertyChanged("SelectedCallTypes");
                    RefreshFilterEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public ObservableCollection<string> SelectedExtensionNumbers
        {
            get { return _selectedExtensionNumbers; }
            set
            {
                // Unlike SelectedCallTypes, assigning a new collection here raises no
                // RefreshFilterEvent.
                if (SetProperty(ref _selectedExtensionNumbers, value))
                {
                    RaisePropertyChanged("SelectedExtensionNumbers");
                }
            }
        }

        public ObservableCollection<string> Extensions
        {
            get { return _extensions; }
            set
            {
                // ExtensionsCollectionChanged was attached in the constructor to the collection
                // assigned there.
                if (SetProperty(ref _extensions, value))
                {
                    RaisePropertyChanged("Extensions");
                }
            }
        }

        /// <summary>
        /// OnStatusFilter reads this value; changing it re-filters straight away.
        /// </summary>
        public CallHistoryStatus SelectedCallHistoryStatus
        {
            get { return _selectedCallHistoryStatus; }
            set
            {
                if (SetProperty(ref _selectedCallHistoryStatus, value))
                {
                    RefreshFilterEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Set by OnSearch from the length of the normalised search text. OnFilter checks text
        /// matches only while it is true.
        /// </summary>
        public bool IsSearching
        {
            get { return _isSearching; }
            set { SetProperty(ref _isSearching, value); }
        }

        public string SearchText
        {
            get { return _searchText; }
            // Changing the text alone doesn't re-filter; OnSearch has to run to update IsSearching
            // and raise RefreshFilterEvent.
            set { SetProperty(ref _searchText, value); }
        }

        /// <summary>
        /// When true, each newly started call pulses Notify.
        /// </summary>
        public bool IsCallHistoryOpened { get; set; }

        public bool Notify
        {
            get => _notify;
            set => SetProperty(ref _notify, value);
        }

        /// <summary>
        /// Recomputed on every Entries change, so it is true exactly when the list has at least one
        /// entry.
        /// </summary>
        public bool DisplayClearHistoryBtn
        {
            get => _displayClearHistoryBtn;
            set => SetProperty(ref _displayClearHistoryBtn, value);
        }

        /// <summary>
        /// Starts a redial chosen by where it was asked for and by the entry's kind. Branch order
        /// matters: an entry that reports IsDynamicIntercom takes the first branch even if it is a
        /// SipDynamicIntercomCallHistoryEntry. From the UI, anything not handled, including a null
        /// entry or a PBX call, shows a "not supported" toast and returns false. Every other path,
        /// including a non-UI request that matches no branch, returns true.
        /// </summary>
        public bool OnRedial(ICallHistoryEntry entry, InvokeSource invokeSource)
        {
            if (invokeSource == InvokeSource.Ui)
            {
                if (entry != null && entry.IsDynamicIntercom)
                {
                    // From the UI only a single-user dynamic intercom call can be redialled
                    // directly. Zero or several users fall to the "Redial Failed" toast below.
                    if (entry.AdhocIcmUsers.Count() == 1)
                    {
                        string username = entry.AdhocIcmUsers.FirstOrDefault();
                        string firstName = _dynamicIntercomUserService.GetFullName(username);

                        _dynamicIntercomUserService.OnGroupDynamicIntercomCall(new List<IDynamicIntercomUser>
                                                                     {
                                                                         new DynamicIntercomUser { UserName = username, FirstName = firstName, FromHistoryEntry = entry }
                                                                     }, invokeSource);
                    }
                    else
                    {
                        _eventAggregator.GetEvent<NotificationToastEvent>().Publish(
                            new NotificationToastData
                            {
                                Title = "Redial Failed",
                                Detail = "Button: " + entry.ButtonLabel,
                                Tag = "Redial Failed" + "Button: " + entry.ButtonLabel,
                            });
                    }
                }
                else if (entry != null && entry.CallType == CallType.CloudDialTone)
                {
                    _callHistoryRedialService.OnCdtRedial(entry, invokeSource);
                }
                else if (entry is SipDynamicIntercomCallHistoryEntry intercom) // When the call start and end within the 5 minutes - not adding a new call history entry
                {
                    // A SIP intercom redial needs exactly one non-blank user name; otherwise the
                    // same failure toast is shown.
                    if (entry.AdhocIcmUsers.Count() == 1 && !string.IsNullOrWhiteSpace(entry.AdhocIcmUsers.FirstOrDefault()))
                    {
                        _callHistoryRedialService.OnSipIntercomRedial(entry, _dynamicIntercomUserService, invokeSource);
                    }
                    else
                    {
                        _eventAggregator.GetEvent<NotificationToastEvent>().Publish(
                            new NotificationToastData
                            {
                                Title = "Redial Failed",
                                Detail = "Button: " + entry.ButtonLabel,
                                Tag = "Redial Failed" + "Button: " + entry.ButtonLabel,
                            });
                    }
                }
                else
                {
                    // Covers every remaining type and a null entry.
                    _eventAggregator.GetEvent<NotificationToastEvent>().Publish(
                            new NotificationToastData
                            {
                                Title = "Redial not Supported",
                                Detail = "Redial is only available for Dial Tone and Dynamic Intercom calls.",
                                Tag = "CallHistory_RedialDefault",
                            });
                    return false;
                }
            }
            else // Invoke source spacebar
            {
                // PBX redial is offered only on this path. It dials PreferredNumber on the default
                // PBX audio device from the default registered extension.
                if (entry != null && entry.CallType == CallType.Pbx)
                {
                    _pbxManager.InvokeNumber(_audioDeviceManager.PbxDefaultDevice, _pbxManager.GetDefaultRegisteredExtension(),
                        entry.PreferredNumber, PbxConnectType.Redial, invokeSource, entry);
                }
                else if (entry != null && entry.IsDynamicIntercom && entry.AdhocIcmUsers.Count() > 0)
                {
                    _logService.Kpi("User clicked Redial button for Group Dynamic Intercom");

                    if (entry.AdhocIcmUsers.Count() == 1)
                    {
                        string username = entry.AdhocIcmUsers.FirstOrDefault();
                        string firstName = _dynamicIntercomUserService.GetFullName(username);
                        _dynamicIntercomUserService.OnGroupDynamicIntercomCall(new List<IDynamicIntercomUser>
                                                                     {
                                                                         new DynamicIntercomUser { UserName = username, FirstName = firstName, FromHistoryEntry = entry }
                                                                     }, invokeSource);
                    }

                    if (entry.AdhocIcmUsers.Count() > 1)
                    {
                        _buttonStore.ToggleDynamicGroupIntercomDialPad(ToggleIntercomDialPadFrom.CallHistory, AudioDeviceTarget.None, entry.AdhocIcmUsers);
                    }
                }
                else if (entry != null && entry.CallType == CallType.CloudDialTone)
                {
                    _callHistoryRedialService.OnCdtRedial(entry, invokeSource);
                }
                else if (entry is SipDynamicIntercomCallHistoryEntry intercom && entry.AdhocIcmUsers.Count() == 1 && !string.IsNullOrWhiteSpace(entry.AdhocIcmUsers.FirstOrDefault()))
                {
                    _callHistoryRedialService.OnSipIntercomRedial(entry, _dynamicIntercomUserService, invokeSource);
                }
            }

            return true;
        }

        /// <summary>
        /// Counts inbound missed calls that started after the last time the user viewed the
        /// history. If no view has been stored, the cut-off is now, so only entries stamped later
        /// than this moment count. For example, with a stored time of 10:00, a missed inbound call
        /// at 10:05 counts, while an outgoing or answered call at 10:05 does not.
        /// </summary>
        public int GetUnseenCallHistoryCount()
        {
            DateTime lastViewed = DateTime.Now;
            if (!string.IsNullOrEmpty(_userPreferenceCacheService.General.LastViewedCallHistory))
            {
                // ResetUnseenCallHistoryCount writes local time with a literal Z. Parsing reads
                // that as offset zero, and .DateTime gives back the same wall-clock digits
                // ("…T10:05:00.000Z" becomes 10:05), which matches StartTime values taken from
                // DateTime.Now. A stored string that doesn't parse throws out of this method.
                lastViewed = DateTimeOffset.Parse(_userPreferenceCacheService.General.LastViewedCallHistory).DateTime;
            }

            // IsMissed alone isn't enough; the !IsOutgoing check keeps outgoing calls out of the
            // count even when they are flagged missed.
            return Entries.Count(x => x.IsMissed && !x.IsOutgoing && x.StartTime > lastViewed);
        }

        /// <summary>
        /// Stamps the current local time as the last view, refreshes the unseen count at once, then
        /// saves the General preference block in the background. The local value is already
        /// updated, so a failed save is only logged.
        /// </summary>
        public void ResetUnseenCallHistoryCount()
        {
            // The 'Z' is a literal character here, not a UTC conversion; GetUnseenCallHistoryCount
            // relies on reading the same wall-clock value back.
            _userPreferenceCacheService.General.LastViewedCallHistory = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffZ");
            RefreshUnseenCallHistory();

            // The started task isn't awaited, so this method returns before the save finishes;
            // errors are caught and logged inside the lambda.
            _taskFactory.StartNew(async () =>
                {
                    try
                    {
                        var generalLastViewedCallHistoryJson = _userPreferenceCacheService.General.ToJson();
                        var response = await _userPreferenceCacheService.PartialSaveAsync(generalLastViewedCallHistoryJson, _userPreferenceCacheService.General.GetReflectionPath());
                        if (!response)
                        {
                            _logService.Error("CallHistoryUnable to get response when saving LastViewedCallHistory pref");
                        }
                    }
                    catch (Exception e)
                    {
                        _logService.Error(e, $"Exception trying to save LastViewedHistoryTime, message=\"{e.Message}\"");
                    }
                });
        }

        /// <summary>
        /// Queued on the dispatcher because it walks Entries. Each SIP intercom entry whose
        /// PreferredNumber splits on '@' into exactly two non-empty parts gets CanAdd set from a
        /// speed-dial lookup on the part before '@'. For example, "abc@def" checks "abc", while
        /// "abc" or "a@b@c" leave CanAdd as it was.
        /// </summary>
        public void RefreshCanAdd()
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var entry in Entries.OfType<SipDynamicIntercomCallHistoryEntry>())
                {
                    var usernameAndDomain = entry.PreferredNumber?.Split('@');

                    if (usernameAndDomain != null && usernameAndDomain.Length == 2 && usernameAndDomain.All(p => !string.IsNullOrEmpty(p)))
                    {
                        // Maps true to false and false to true: CanAdd is set only when no speed
                        // dial exists for that user.
                        entry.CanAdd = _dynamicIntercomUserService.SpeedDialExists(usernameAndDomain[0]) switch
                        {
                            true => false,
                            false => true
                        };
                    }
                }
            }));
        }


        /// <summary>
        /// Runs after every change to Entries, so the stamp below marks the list as needing a bulk
        /// save.
        /// </summary>
        private void EntriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this._entriesLastUpdated = DateTime.Now;

            DisplayClearHistoryBtn = Entries.Any();

            // Queued rather than run inline, so the re-filter happens after the current dispatcher
            // action finishes, for example after both the Remove and the Insert in
            // UpdateHistoryEntry.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => { RefreshFilterEvent?.Invoke(this, EventArgs.Empty); }));
        }

        /// <summary>
        /// Row predicate for the history view. Objects that aren't call history entries are
        /// rejected. While searching, a row must first match the normalised text, then it goes
        /// through the type, status and extension checks in OnCallTypeFilter.
        /// </summary>
        public bool OnFilter(object call)
        {
            if (call is not ICallHistoryEntry chs)
            {
                return false;
            }

            if (IsSearching)
            {
                string replacedSearchText = _searchHelper.ApplyFilterRules(SearchText);

                // DisplayLabel and CallerIdInfo are lowercased before matching, but
                // ExtensionNumber and PreferredNumber are matched as stored. For example, "420"
                // matches a PreferredNumber of "5554200".
                if ((chs.DisplayLabel != null && chs.DisplayLabel.ToLower().Contains(replacedSearchText))
                    || (chs.ExtensionNumber != null && chs.ExtensionNumber.Contains(replacedSearchText))
                    || (chs.PreferredNumber != null && chs.PreferredNumber.Contains(replacedSearchText))
                    || (call is SipDynamicIntercomCallHistoryEntry sipDynamicIntercomCallHistoryEntry && sipDynamicIntercomCallHistoryEntry.CallerIdInfo?.ToLowerInvariant().Contains(replacedSearchText) == true))
                {
                    return OnCallTypeFilter(chs);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return OnCallTypeFilter(chs);
            }
        }

        /// <summary>
        /// Sorts the entry into one filter category. Dynamic or SIP intercom maps to DIntercom,
        /// other intercom calls map to Intercom, and everything else is checked by CallType. The
        /// status filter is applied on every branch, and dial-tone calls must also pass the
        /// extension filter.
        /// </summary>
        private bool OnCallTypeFilter(ICallHistoryEntry chs)
        {
            bool isSipIntercom = chs.IsDynamicIntercom || chs is SipDynamicIntercomCallHistoryEntry;
            // An intercom call that is neither dynamic nor SIP counts as the plain Intercom
            // category.
            bool isInbndCall = chs.CallType == CallType.Intercom && !isSipIntercom;

            if (isSipIntercom)
            {
                return _selectedCallTypes.Contains(GetDescription(CallHistoryCallType.DIntercom)) && OnStatusFilter(chs);
            }
            else if (isInbndCall)
            {
                return _selectedCallTypes.Contains(GetDescription(CallHistoryCallType.Intercom)) && OnStatusFilter(chs);
            }
            else
            {
                if (OnStatusFilter(chs) == false)
                {
                    return false;
                }

                switch (chs.CallType)
                {
                    case CallType.Pbx:
                        return _selectedCallTypes.Contains(GetDescription(CallHistoryCallType.Pbx));
                    case CallType.CloudDialTone:
                        return _selectedCallTypes.Contains(GetDescription(CallHistoryCallType.CloudDialTone)) && OnExtensionFilter(chs);
                    default:
                        // The cast compares underlying numeric values, so a CallType passes when
                        // the selected CallHistoryCallType member with the same number is
                        // selected. Unknown descriptions become the zero member.
                        return _selectedCallTypes.Select(GetEnumValueFromDescription<CallHistoryCallType>).Contains((CallHistoryCallType)chs.CallType);
                }
            }
        }

        /// <summary>
        /// Compares the formatted extension with the selection. For example, an entry on "4100x2"
        /// passes when "4100" is selected.
        /// </summary>
        private bool OnExtensionFilter(ICallHistoryEntry chs)
        {
            return _selectedExtensionNumbers.Contains(FormatExtensionNumber(chs.ExtensionNumber));
        }

        /// <summary>
        /// "Missed" means missed. "Received" means incoming and not missed, so a failed or busy
        /// incoming call also counts as received.
        /// </summary>
        private bool OnStatusFilter(ICallHistoryEntry chs)
        {
            // The flags aren't exclusive, so an outgoing failed call passes both Initiated and
            // Failed. Initiated means outgoing whatever the outcome. Any status value not listed
            // below rejects every entry.
            switch (SelectedCallHistoryStatus)
            {
                case CallHistoryStatus.Missed:
                    if (chs.IsMissed)
                    {
                        return true;
                    }
                    break;
                case CallHistoryStatus.Initiated:
                    if (chs.IsOutgoing)
                    {
                        return true;
                    }
                    break;
                case CallHistoryStatus.Received:
                    if (!chs.IsOutgoing && !chs.IsMissed)
                    {
                        return true;
                    }
                    break;
                case CallHistoryStatus.Failed:
                    if (chs.IsFailed)
                    {
                        return true;
                    }
                    break;
                case CallHistoryStatus.Busy:
                    if (chs.IsBusy)
                    {
                        return true;
                    }
                    break;
                case CallHistoryStatus.All:
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Runs synchronously on the dispatcher and empties the list, the extensions and their
        /// selection, and the cloud hub store, then refreshes the unseen count. Unless localOnly is
        /// set it also starts the server delete; Clear returns without waiting for that delete to
        /// finish. Setup and OnLogOff pass localOnly.
        /// </summary>
        public void Clear(bool localOnly = false)
        {
            // clear extension settings
            _dispatcherProvider.Dispatcher.Invoke(
                                                  new Action(
                                                             () =>
                                                                 {
                                                                     Entries.Clear();
                                                                     Extensions.Clear();
                                                                     SelectedExtensionNumbers.Clear();
                                                                     _cloudHubService.ClearCallHistory();
                                                                     RefreshUnseenCallHistory();
                                                                 })
                                                 );

            if (!localOnly)
            {
                DeleteCallHistory();
                // don't want this triggering a bulk save since it's already been cleared now on the server via DeleteCallHistory()
                _entriesLastUpdated = DateTime.Now;
            }
        }

        /// <summary>
        /// Drives a dial-tone call through its life by c9Ref. HsStart or HsReceived creates the
        /// entry once. HsAnswered records that an incoming call was answered. HsStop ends the call
        /// as busy, failed or completed and stops tracking it. HsMissed ends it as missed or
        /// completed, depending on whether it was answered. A transition for an unknown c9Ref is
        /// ignored.
        /// </summary>
        public void UpdateCloudDialToneHistory(string c9Ref, CdtTransitionAction[] cdtTransitionActions, string extensionDisplayName,
                                               string sessionCallerId,
                                               string dialedNumber, bool isOutgoing, string preferredLineAppearance, bool isFailed = false, bool isBusy = false)
        {
            // The contacts repository data that we want for lookup is tied to login
            if (cdtTransitionActions.Contains(CdtTransitionAction.HsStart) || cdtTransitionActions.Contains(CdtTransitionAction.HsReceived))
            {
                // A repeated start for a call that is already tracked is ignored, so one call
                // never produces two rows.
                if (_currentEntry.ContainsKey(c9Ref))
                {
                    return;
                }
                // A matching contact marks the row as a speed dial and hides its favourite button;
                // UpdateHistoryEntry recomputes ShowFavorite later from the same contact lookup.
                var contact = _contactsRepository.Contacts.FirstOrDefault(c => c.IsMatchingPhoneNumber(dialedNumber));

                var entry = new CallHistoryEntry
                    {
                        CallerIdInfo = null,
                        DisplayLabel = extensionDisplayName,
                        PreferredNumber = dialedNumber ?? string.Empty,
                        ExtensionNumber = preferredLineAppearance,
                        ButtonLabel = extensionDisplayName,
                        CallType = CallType.CloudDialTone,
                        UniqueId = c9Ref,
                        StartTime = DateTime.Now,
                        IsOutgoing = isOutgoing,
                        IsSpeedDial = contact != null,
                        ShowFavorite = contact == null,
                    };

                // Only incoming calls start as able to be missed. An outgoing call keeps the flag
                // false, so a later HsMissed records it with an end time as picked up.
                if (cdtTransitionActions.Contains(CdtTransitionAction.HsReceived))
                {
                    entry.CdtEntryCanBeMissed = true;
                }

                // Stored before the add is queued, so transitions arriving meanwhile already find
                // the call in _currentEntry.
                _currentEntry[c9Ref] = entry;

                _dispatcherProvider.Dispatcher.BeginInvoke(new Action(
                    () =>
                        {
                            if (IsCallHistoryOpened)
                            {
                                Notify = true;
                            }
                            UpdateHistoryEntry(entry);

                            if (IsCallHistoryOpened && Notify)
                            {
                                _dispatcherProvider.Dispatcher.BeginInvoke(new Action(
                                                                                      () =>
                                                                                          {
                                                                                              Notify = false;
                                                                                          }
                                                                                     ));
                            }
                        }
                                                          )
                                                          );
            }
            else
            {
                if (_currentEntry.ContainsKey(c9Ref))
                {
                    var entry = _currentEntry[c9Ref];

                    // Answering clears the missed flag and updates the row, but the call stays
                    // tracked until HsStop or HsMissed.
                    if (cdtTransitionActions.Contains(CdtTransitionAction.HsAnswered))
                    {
                        entry.CdtEntryCanBeMissed = false;
                        UpdateHistoryEntry(entry);
                    }
                    else if (cdtTransitionActions.Contains(CdtTransitionAction.HsStop))
                    {
                        // Busy is checked before failed, so an entry with both flags set is
                        // recorded as busy only. The busy and failed paths leave EndTime unset;
                        // only a normal stop stamps it.
                        if (isBusy)
                        {
                            entry.IsBusy = true;
                            _logService.Kpi($"Busy call from extension {entry.ExtensionNumber} to number {entry.CallerIdInfo}");
                        }
                        else if (isFailed)
                        {
                            entry.IsFailed = true;
                            _logService.Kpi($"Failed call from extension {entry.ExtensionNumber} to number {entry.CallerIdInfo}");
                        }
                        else
                        {
                            entry.HasBeenPickedUp = true;
                            entry.EndTime = DateTime.Now;
                        }

                        UpdateHistoryEntry(entry);

                        RefreshUnseenCallHistory();
                        _currentEntry.Remove(c9Ref);
                    }
                    else if (cdtTransitionActions.Contains(CdtTransitionAction.HsMissed))
                    {
                        // Remark - this arguably seems the wrong way around, but the end result for call history is what is wanted
                        // - see the correspopnding if statement above
                        // if the entry can be missed, the call was never picked up
                        if (entry.CdtEntryCanBeMissed)
                        {
                            entry.HasBeenPickedUp = false;
                            entry.WasActive = false;
                            entry.IsMissed = true;
                        }
                        else
                        {
                            entry.EndTime = DateTime.Now;
                            entry.HasBeenPickedUp = true;
                        }

                        UpdateHistoryEntry(entry);

                        _currentEntry.Remove(c9Ref);
                        RefreshUnseenCallHistory();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the caller names only when the participant list changed: a first non-null list,
        /// a different count, or any new participant not in the old list under Session's equality.
        /// A null list is ignored. For example, old [A, B] and new [A, C] have the same count, but
        /// Except yields C, so the names are rebuilt.
        /// </summary>
        public void UpdateCloudDialToneEntryParticipants(string c9RefNum, IList<Session> participants)
        {
            if (_currentEntry.ContainsKey(c9RefNum))
            {
                var entry = _currentEntry[c9RefNum];

                if ((entry.Participants == null && participants != null) || (participants != null && (entry.Participants == null || participants.Count != entry.Participants.Count || participants.Except(entry.Participants).Any())))
                {
                    // first of all always need to update all the callers, no matter what has changed
                    var callerNames = new List<string>(participants.Select(participant => participant.FirstName + " " + participant.Uname));
                    entry.ManageCallers(callerNames);

                    entry.Participants = participants;
                }
            }
        }

        /// <summary>
        /// Fills the caller details once per tracked call; an unknown reference or a CallerIdInfo
        /// already holding text ends the method. The session caller ID wins for CallerIdInfo and
        /// the contact name wins for DisplayLabel. With session "ABC" and contact "Desk" the result
        /// is "ABC" and "Desk"; with only the contact both become "Desk"; with neither, a null
        /// CallerIdInfo takes DisplayLabel.
        /// </summary>
        public void UpdateCloudDialToneCallerId(string c9refNum, string sessionCallerId)
        {
            if (!_currentEntry.TryGetValue(c9refNum, out var entry))
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(entry.CallerIdInfo))
            {
                return;
            }

            var contact = _contactsRepository.Contacts.FirstOrDefault(c => c.IsMatchingPhoneNumber(entry.PreferredNumber));

            var havePersonalData = !string.IsNullOrWhiteSpace(sessionCallerId);
            // The row isn't sent to _cloudHubService here; the next UpdateHistoryEntry for this
            // call, from HsAnswered, HsStop or HsMissed, carries the new values.
            entry.CallerIdInfo = havePersonalData ? sessionCallerId : (contact?.Name ?? entry.CallerIdInfo ?? entry.DisplayLabel);
            entry.DisplayLabel = contact?.Name ?? (havePersonalData ? sessionCallerId : entry.DisplayLabel);
        }

        /// <summary>
        /// Tracks a SIP dynamic intercom call. HsStart builds and adds the entry and returns at
        /// once. HsUpdate marks the call active. HsMissed marks it missed if it never became
        /// active. HsEnd stamps the end and marks it active. Every non-start branch then reaches
        /// the final UpdateHistoryEntry; when nothing matched, entry is null and that call does
        /// nothing.
        /// </summary>
        public void UpdateSipDynamicIcmHistory(string c9ref, TransitionAction[] transitionActions, IntercomState newState, string userName, string callerIdInfo = null, string farendPhoneNumber = null, bool isOutgoing = false, bool isSpeedDial = false)
        {
            SipDynamicIntercomCallHistoryEntry entry = null;

            if (transitionActions.Contains(TransitionAction.HsStart))
            {
                entry = new SipDynamicIntercomCallHistoryEntry(_dynamicIntercomService)
                {
                    UniqueId = c9ref,
                    ButtonLabel = "SIP Dynamic Intercom",
                    CallerIdInfo = callerIdInfo,
                    AdhocIcmUsers = new List<string> { userName },
                    PreferredNumber = farendPhoneNumber,
                    StartTime = DateTime.Now,
                    IsOutgoing = isOutgoing,
                    IsSIPDIntercom = true,
                    CallType = CallType.Intercom,
                    IsSpeedDial = isSpeedDial
                };

                // A call that is already in a busy state when it starts is treated as having been
                // active, so a later HsMissed won't mark it missed.
                if (newState.IsAllBusy || newState.IsIBusy || newState.IsUBusy)
                {
                    entry.WasActive = true;
                }

                _currentEntry[c9ref] = entry;

                _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (IsCallHistoryOpened)
                    {
                        Notify = true;
                    }

                    UpdateHistoryEntry(entry);

                    if (IsCallHistoryOpened && Notify)
                    {
                        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => { Notify = false; }));
                    }
                }));
                return;
            }
            else if (transitionActions.Contains(TransitionAction.HsUpdate))
            {
                if (_currentEntry.ContainsKey(c9ref))
                {
                    // The as cast yields null when the tracked entry isn't a SIP intercom entry;
                    // Entries.Contains(null) is then false and the branch leaves it alone.
                    entry = _currentEntry[c9ref] as SipDynamicIntercomCallHistoryEntry;

                    if (Entries.Contains(entry))
                    {
                        entry.WasActive = true;
                    }
                }
            }
            else if (transitionActions.Contains(TransitionAction.HsMissed))
            {
                if (_currentEntry.ContainsKey(c9ref))
                {
                    entry = _currentEntry[c9ref] as SipDynamicIntercomCallHistoryEntry;

                    // A miss after the call became active changes nothing, and the call stays
                    // tracked in _currentEntry until a later transition removes it.
                    if (Entries.Contains(entry) && entry.WasActive == false)
                    {
                        entry.EndTime = DateTime.Now;
                        entry.WasActive = false;
                        entry.IsMissed = true;
                        entry.HasBeenPickedUp = false;
                        RefreshUnseenCallHistory();
                        _currentEntry.Remove(c9ref);
                    }
                }
            }
            else if (transitionActions.Contains(TransitionAction.HsEnd))
            {
                if (_currentEntry.ContainsKey(c9ref))
                {
                    entry = _currentEntry[c9ref] as SipDynamicIntercomCallHistoryEntry;

                    if (Entries.Contains(entry))
                    {
                        entry.EndTime = DateTime.Now;
                        entry.WasActive = true;

                        RefreshUnseenCallHistory();
                        _currentEntry.Remove(c9ref);
                    }
                }
            }

            UpdateHistoryEntry(entry);
        }

        /// <summary>
        /// Tracks a ring-down call by c9ref. HsStart builds the entry, queues the add and returns.
        /// HsMissed ends it, marking it missed unless it became active. HsEnd stamps the end time.
        /// HsUpdate marks it active again when busy or group-ringing. The other branches fall
        /// through to UpdateHistoryEntry, which does nothing when no tracked entry was found.
        /// </summary>
        public void UpdateRingDownHistory(string c9ref, string label, RingDownState oldState,
                                          RingDownState newState, IList<string> subscribers,
                                          IList<string> callers, RingDownTransitionAction[] transitions,
                                          bool showPopup, string participantString)
        {
            ICallHistoryEntry entry = null;

            if (transitions.Contains(RingDownTransitionAction.HsStart))
            {
                // The direction-style flag passed here is newState.IsIRing; the callers list
                // becomes the initial caller names.
                entry = CallHistoryExtensions.ToCallHistoryEntry(CallType.RingDown, newState.IsIRing, label, subscribers, callers);
                _currentEntry[c9ref] = entry;

                _dispatcherProvider.Dispatcher.BeginInvoke(
                                                           new Action(
                                                                      () =>
                                                                          {
                                                                              if (IsCallHistoryOpened)
                                                                              {
                                                                                  Notify = true;
                                                                              }
                                                                              UpdateHistoryEntry(entry);

                                                                              if (IsCallHistoryOpened && Notify)
                                                                              {
                                                                                  _dispatcherProvider.Dispatcher.BeginInvoke(
                                                                                                                             new Action(
                                                                                                                                        () =>
                                                                                                                                            {
                                                                                                                                                Notify = false;
                                                                                                                                            }));
                                                                              }
                                                                          }));

                entry.HasBeenPickedUp = newState.IsGRing || newState.IsAllBusy || newState.IsIRing;
                return;
            }
            else if (transitions.Contains(RingDownTransitionAction.HsMissed))
            {
                // ManageCallers runs before the end stamp, so the final caller list is on the
                // entry when it is re-sent below.
                if (_currentEntry.TryGetValue(c9ref, out entry))
                {
                    // this call was interrupted before it could be "answered" so it's a "missed" recent call
                    entry.ManageCallers(callers);
                    entry.EndTime = DateTime.Now;

                    if (!entry.WasActive)
                    {
                        entry.IsMissed = true;
                    }

                    _currentEntry.Remove(c9ref);
                    RefreshUnseenCallHistory();
                }
            }
            else if (transitions.Contains(RingDownTransitionAction.HsEnd))
            {
                if (_currentEntry.TryGetValue(c9ref, out entry))
                {
                    // this call was active, and has ended normally
                    entry.ManageCallers(callers);
                    entry.EndTime = DateTime.Now;

                    // A held call gets an end time but stays tracked, so a later HsUpdate that
                    // finds it busy or ringing can clear EndTime and mark it active again.
                    if (newState.IsIHold == false)
                    {
                        _currentEntry.Remove(c9ref);
                        RefreshUnseenCallHistory();
                    }
                }
            }
            else if (transitions.Contains(RingDownTransitionAction.HsUpdate))
            {
                if (_currentEntry.TryGetValue(c9ref, out entry))
                {
                    // this call is ongoing, and something has changed for this call, could be group/intercom status...
                    if (newState.IsAllBusy || newState.IsGRing || newState.IsUBusy)
                    {
                        entry.WasActive = true;
                        entry.EndTime = null;
                    }
                    entry.ManageCallers(callers);
                }
            }

            UpdateHistoryEntry(entry);
        }

        /// <summary>
        /// Works from the old and new state pair rather than from transition actions. Going from
        /// Active or Offline to a busy state starts an entry. Going from any busy state back to
        /// Active or Offline ends it and stops tracking. Staying busy refreshes the callers. The
        /// start branch doesn't return, so the new entry also goes through UpdateHistoryEntry
        /// immediately as well as from the queued action; Remove before Insert keeps one copy in
        /// Entries.
        /// </summary>
        public void UpdateShoutDownHistory(string c9ref, string label, ShoutDownState oldState, ShoutDownState newState, IList<string> subscribers, IList<string> callers)
        {
            ICallHistoryEntry entry = null;

            if ((oldState.IsActive || oldState.IsOffline) && (newState.IsIBusy || newState.IsUBusy))
            {
                entry = CallHistoryExtensions.ToCallHistoryEntry(CallType.ShoutDown, newState.IsIBusy, label, callers);
                _currentEntry[c9ref] = entry;

                _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (IsCallHistoryOpened)
                    {
                        Notify = true;
                    }

                    UpdateHistoryEntry(entry);

                    if (IsCallHistoryOpened && Notify)
                    {
                        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => { Notify = false; }));
                    }
                }));
            }
            else if ((oldState.IsAllBusy || oldState.IsIBusy || oldState.IsUBusy) && (newState.IsActive || newState.IsOffline))
            {
                if (_currentEntry.TryGetValue(c9ref, out entry))
                {
                    entry.ManageCallers(callers);
                    entry.EndTime = DateTime.Now;
                    _currentEntry.Remove(c9ref);
                    RefreshUnseenCallHistory();
                }
            }
            else if (newState.IsAllBusy || newState.IsUBusy || newState.IsIBusy)
            {
                if (_currentEntry.TryGetValue(c9ref, out entry))
                {
                    entry.ManageCallers(callers);
                }
            }

            UpdateHistoryEntry(entry);
        }

        /// <summary>
        /// Same state-pair rules as the shout-down handler, plus the talker limit. The start branch
        /// returns after queueing the add, so only the end and update branches reach the final
        /// UpdateHistoryEntry.
        /// </summary>
        public void UpdateNonMulticastHootHistory(string c9Ref, string label, HootState oldState, HootState newState, IList<string> subscribers, IList<string> callers, int maxTalkers)
        {
            ICallHistoryEntry entry = null;

            if ((oldState.IsActive || oldState.IsOffline) && (newState.IsIBusy || newState.IsUBusy))
            {
                entry = CallHistoryExtensions.ToCallHistoryEntry(CallType.Hoot, newState.IsIBusy, label, callers, maxTalkers);
                _currentEntry[c9Ref] = entry;

                _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (IsCallHistoryOpened)
                    {
                        Notify = true;
                    }

                    UpdateHistoryEntry(entry);

                    if (IsCallHistoryOpened && Notify)
                    {
                        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => { Notify = false; }));
                    }
                }));
                return;
            }
            else if ((oldState.IsAllBusy || oldState.IsIBusy || oldState.IsUBusy) && (newState.IsActive || newState.IsOffline))
            {
                if (_currentEntry.TryGetValue(c9Ref, out entry))
                {
                    // The limit is set before ManageCallers so the current maxTalkers applies when
                    // the caller list is updated.
                    entry.SetMaxDisplayCallers(maxTalkers);
                    entry.ManageCallers(callers);
                    entry.EndTime = DateTime.Now;
                    _currentEntry.Remove(c9Ref);
                    RefreshUnseenCallHistory();
                }
            }
            else if (newState.IsAllBusy || newState.IsUBusy || newState.IsIBusy)
            {
                if (_currentEntry.TryGetValue(c9Ref, out entry))
                {
                    entry.SetMaxDisplayCallers(maxTalkers);
                    entry.ManageCallers(callers);
                }
            }

            UpdateHistoryEntry(entry);
        }


        /// <summary>
        /// Tracks an intercom call. HsStart builds the entry with its note and marks it active if
        /// already busy. HsUpdate refreshes the active flag, users and callers. HsMissed and HsEnd
        /// are handled alike and close the call. Each branch updates the list itself; there is no
        /// trailing UpdateHistoryEntry.
        /// </summary>
        public void UpdateIntercomHistory(string c9ref, string label, IntercomState oldState, IntercomState newState, bool isOutgoing, IList<string> subscribers, IList<string> callers, TransitionAction[] transitionActions, IntercomType intercomType, ICollection<string> farEndUsers, string note)
        {
            ICallHistoryEntry entry = null;

            if (transitionActions.Contains(TransitionAction.HsStart))
            {
                entry = CallHistoryExtensions.ToCallHistoryEntry(CallType.Intercom, isOutgoing, label, callers, farEndUsers, intercomType);
                entry.Note = note;

                if (newState.IsAllBusy || newState.IsIBusy || newState.IsUBusy)
                {
                    entry.WasActive = true;
                }

                _currentEntry[c9ref] = entry;

                _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (IsCallHistoryOpened)
                    {
                        Notify = true;
                    }
                    UpdateHistoryEntry(entry);

                    if (IsCallHistoryOpened && Notify)
                    {
                        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => { Notify = false; }));
                    }
                }));
            }
            else if (transitionActions.Contains(TransitionAction.HsUpdate))
            {
                if (_currentEntry.TryGetValue(c9ref, out entry))
                {
                    if (newState.IsAllBusy || newState.IsIBusy || newState.IsUBusy)
                    {
                        entry.WasActive = true;
                    }
                    // The new far-end users are merged with the existing ones, keeping the earlier
                    // users first; each user appears once.
                    entry.AdhocIcmUsers = entry.AdhocIcmUsers.Union(farEndUsers).Distinct();
                    entry.ManageCallers(callers);
                    UpdateHistoryEntry(entry);
                }
            }
            else if (transitionActions.Contains(TransitionAction.HsMissed) ||
                     transitionActions.Contains(TransitionAction.HsEnd))
            {
                if (_currentEntry.TryGetValue(c9ref, out entry))
                {
                    // A call counts as missed only if it was incoming and never reached a busy
                    // state. For example, an incoming call that rang and ended is missed, while an
                    // outgoing call never is.
                    entry.IsMissed = !entry.WasActive && !entry.IsOutgoing;
                    entry.ManageCallers(callers);
                    entry.EndTime = DateTime.Now;

                    UpdateHistoryEntry(entry);

                    RefreshUnseenCallHistory();
                    _currentEntry.Remove(c9ref);
                }
            }
        }

        /// <summary>
        /// Stops tracking a call and stamps its end time on the shared entry without re-sending it
        /// to the list or to _cloudHubService.
        /// </summary>
        public void CloseHistoryEntry(string c9ref)
        {
            if (_currentEntry.TryGetValue(c9ref, out var item))
            {
                item.EndTime = DateTime.Now;
                _currentEntry.Remove(c9ref);
                RefreshUnseenCallHistory();
            }
        }
        /// <summary>
        /// Applies the adds and removes from another collection's change event onto
        /// SelectedCallTypes; the items are description strings. Duplicates are skipped and other
        /// actions change nothing, but a re-filter is always raised.
        /// </summary>
        public void OnCallTypeFilterChanged(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (string item in e.NewItems)
                    {
                        if (!SelectedCallTypes.Contains(item))
                        {
                            SelectedCallTypes.Add(item);
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (string item in e.OldItems)
                    {
                        if (SelectedCallTypes.Contains(item))
                        {
                            SelectedCallTypes.Remove(item);
                        }
                    }

                    break;
            }

            RaisePropertyChanged("SelectedCallTypes");

            RefreshFilterEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Loads the stored history, then (re)starts the periodic save loop. A failed or throwing
        /// load is logged and the loop still starts, so saving works for calls made later. The
        /// previous token source is cancelled and disposed before a new one replaces it.
        /// </summary>
        public async Task Setup()
        {
            try
            {
                StatusResponse<CallHistoryList> result = await _protobufService.GetAsync<CallHistoryList>(_callHistoryParameters, "Error on Deserializing result from Call History Get Rest call");
                if (result.IsSuccessStatusCode)
                {
                    // Only the first CallHistoryList in the response is used; an empty response
                    // leaves the current list untouched.
                    CallHistoryList callHistoryRecord = result.Data.FirstOrDefault();
                    if (callHistoryRecord != null)
                    {
                        // using local? to ensure we don't delete the db entries that we're about to load
                        Clear(localOnly: true);
                        _dispatcherProvider.Dispatcher.Invoke(new Action(() =>
                        {
                            MapToEntries(callHistoryRecord);
                            // With _entriesLastSaved still null, ShouldUpdateCallHistory returns
                            // true on the first tick as long as Entries isn't empty, so the loaded
                            // list is posted back once.
                            _entriesLastUpdated = DateTime.Now;
                        }));
                    }
                }
                else
                {
                    _logService.Error($"Call History Get Request failed with status {result.StatusMsg}");
                }

                RefreshUnseenCallHistory();
            }
            catch (Exception e)
            {
                _logService.Error(e, "Error loading call history data");
            }

            if (_callHistoryUpdaterCancellationTokenSource?.IsCancellationRequested == false)
            {
                _callHistoryUpdaterCancellationTokenSource?.Cancel();
                _callHistoryUpdaterCancellationTokenSource?.Dispose();
            }

            this._callHistoryUpdaterCancellationTokenSource = new CancellationTokenSource();

            // Runs as a long-running task that blocks on Wait() calls rather than awaiting,
            // sleeping between save attempts until the token is cancelled.
            this._updateCallHistoryTask = _taskFactory.StartNew(_ =>
                {
                    while (_callHistoryUpdaterCancellationTokenSource?.IsCancellationRequested == false)
                    {
                        try
                        {
                            // The interval is read again on each pass, so a changed preference
                            // takes effect from the next wait. For example, a value of 5 waits
                            // five minutes between attempts.
                            var delay = TimeSpan.FromMinutes(_userPreferenceCacheService.Misc.SaveCallHistoryFrequencyMins);
                            this._taskFactory.Delay(delay, _callHistoryUpdaterCancellationTokenSource.Token).Wait();

                            if (_callHistoryUpdaterCancellationTokenSource?.IsCancellationRequested ?? false)
                            {
                                return;
                            }

                            BulkUpdateCallHistory().Wait();
                        }
                        catch (AggregateException e)
                        {
                            // Task.Wait wraps a cancelled delay in an AggregateException holding a
                            // TaskCanceledException; that is the normal exit path when OnLogOff or
                            // a new Setup cancels.
                            if (e.InnerExceptions.Any(e => e.GetType() == typeof(TaskCanceledException)))
                            {
                                return;
                            }

                            this._logService.Error(e, "Exception in Bulk Update Timer");
                        }
                        catch (Exception e)
                        {
                            // The exact-type check means other cancellation exception types are
                            // logged and the loop carries on.
                            if (e.GetType() == typeof(TaskCanceledException))
                            {
                                return;
                            }

                            this._logService.Error(e, "Exception in Bulk Update Timer");
                        }
                    }
                },
                TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Sends the delete with the same parameters as the load. A non-success status or an
        /// exception is logged and never reaches the caller.
        /// </summary>
        public async Task DeleteCallHistory()
        {
            try
            {
                HttpResponseMessage result = await _restCallService.DeleteAsync(_callHistoryParameters);
                if (!result.IsSuccessStatusCode)
                {
                    _logService.Error($"Call History Delete Request errored with status {result.StatusCode}");
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "Call History Delete Request errored with exception");
            }
        }

        /// <summary>
        /// Runs inside Setup's dispatcher action, right after Clear(localOnly: true). Take comes
        /// after Reverse, so of 250 server records the last 200 in server order are kept. The
        /// distinct formatted dial-tone extensions are added to Extensions, and the loaded list is
        /// handed to _cloudHubService.
        /// </summary>
        private void MapToEntries(CallHistoryList callHistoryRecords)
        {
            var callHistoryEntries = callHistoryRecords.CallHistories.Select(record => record.ToCallHistoryEntry(_dynamicIntercomService))
                                                                  .Reverse() // need to reverse list because we are inserting at index 0 and inserting in reverse index order, which is how we maintain the same order
                                                                  .Take(CallHistoryLimit)
                                                                  .ToList();
            Entries.AddRange(callHistoryEntries);

            Extensions.AddRange(
                                callHistoryEntries
                                   .Where(x => x.CallType == CallType.CloudDialTone)
                                   .Select(x => FormatExtensionNumber(x.ExtensionNumber))
                                   .Distinct()
                               );

            _cloudHubService.InitiateCallHistoryEntries(Entries);
        }

        /// <summary>
        /// Takes entries from index 0 up to SaveCallHistoryMaxDepth, starting with the most
        /// recently updated calls. For example, a depth of 50 with 120 entries posts the first 50.
        /// </summary>
        private CallHistoryList MapToProtoCallHistorySaveList(Collection<ICallHistoryEntry> entries)
        {
            CallHistoryList callHistoryList = new CallHistoryList();
            callHistoryList.CallHistories.AddRange(entries.Take(this._userPreferenceCacheService.Misc.SaveCallHistoryMaxDepth).Select(e => e.ToProtoCallHistory()));
            
            return callHistoryList;
        }

        /// <summary>
        /// Removes a tracked call's row and stops tracking it, but only when the row is still in
        /// Entries; otherwise nothing changes. Only the local list is touched; _cloudHubService
        /// isn't called here.
        /// </summary>
        public void RemoveEntry(string c9refNum, string requestId = "")
        {
            if (_currentEntry.ContainsKey(c9refNum))
            {
                ICallHistoryEntry tempEntry = _currentEntry[c9refNum];

                if (Entries.Contains(tempEntry))
                {
                    _dispatcherProvider.Dispatcher.Invoke(new Action(() => { Entries.Remove(tempEntry); }));
                    _currentEntry.Remove(c9refNum);
                }
            }
        }

        /// <summary>
        /// Registers an entry built elsewhere, once per UniqueId. An entry without a UniqueId is
        /// still added to the list but isn't tracked, so EndCall can't find it later.
        /// </summary>
        public void StartCall(ICallHistoryEntry entry)
        {
            if (entry.UniqueId != null && _currentEntry.ContainsKey(entry.UniqueId))
            {
                return;
            }

            if (entry.UniqueId != null)
            {
                _currentEntry[entry.UniqueId] = entry;
            }

            UpdateHistoryEntry(entry);
        }


        /// <summary>
        /// Every list write in the transition handlers goes through here. A null entry is ignored.
        /// The favourite flag is recomputed. Then, synchronously on the dispatcher, the cap is
        /// enforced and the entry is removed and reinserted at index 0, so an updated call moves to
        /// the top without duplicating. After that the entry is sent to _cloudHubService and its
        /// extension is recorded.
        /// </summary>
        private void UpdateHistoryEntry(ICallHistoryEntry entry)
        {
            if (entry == null)
                return;
            //check if favoritebutton shoudl show
            var contact = _contactsRepository.Contacts.FirstOrDefault(c => c.IsMatchingPhoneNumber(entry.PreferredNumber));
            // Only successful PBX or dial-tone calls whose number matches no contact show the
            // favourite button. For example, a failed PBX call, a PBX call to a known contact and
            // any ring-down call all get false.
            entry.ShowFavorite = !entry.IsFailed && (entry.CallType == CallType.Pbx || entry.CallType == CallType.CloudDialTone) && contact == null;
            // Invoke blocks the caller until the dispatcher has run the action, so the entry is in
            // Entries before it is sent to _cloudHubService below.
            _dispatcherProvider.Dispatcher.Invoke(
                                                  new Action(
                                                             () =>
                                                                 {
                                                                     HandleHistoryLimit();
                                                                     Entries.Remove(entry);
                                                                     Entries.Insert(0, entry);
                                                                 }
                                                             ));

            //only update once added to entries
            _cloudHubService.AddOrUpdateCallHistoryEntry(entry, true);
            AddCdtEntryToVisibleExtensions(entry);
        }

        /// <summary>
        /// Copies the end time and button label from the passed entry onto the tracked one, which
        /// may be a different object. It neither removes the call from _currentEntry nor re-sends
        /// the row.
        /// </summary>
        public void EndCall(ICallHistoryEntry entry)
        {
            if (!_currentEntry.TryGetValue(entry.UniqueId, out var item))
            {
                return;
            }

            item.EndTime = entry.EndTime;
            item.ButtonLabel = entry.ButtonLabel;
            RefreshUnseenCallHistory();
        }

        /// <summary>
        /// Adds or moves the entry to the top without touching _currentEntry, then refreshes the
        /// unseen count.
        /// </summary>
        public void LogCall(ICallHistoryEntry entry)
        {
            UpdateHistoryEntry(entry); //saves entry on cloudhub
            RefreshUnseenCallHistory();
        }

        /// <summary>
        /// Every row whose PreferredNumber is the same number as the changed contact takes the new
        /// name; the change isn't re-sent to _cloudHubService here.
        /// </summary>
        public void OnContactChanged(string firstName, string lastName, string phoneNumber)
        {
            var historicEntries = Entries.Where(p => p.PreferredNumber.IsSameNumber(phoneNumber));
            foreach (var entry in historicEntries)
            {
                entry.UpdateEntry(firstName, lastName, phoneNumber);
            }
        }

        /// <summary>
        /// Listeners always receive the event on the dispatcher thread: it is raised inline when
        /// already there and queued otherwise.
        /// </summary>
        private void RefreshUnseenCallHistory()
        {
            if (_dispatcherProvider.Dispatcher.CheckAccess())
            {
                RefreshUnseenCallHistoryEvent?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => { RefreshUnseenCallHistoryEvent?.Invoke(this, EventArgs.Empty); }));
            }
        }

        /// <summary>
        /// Search is on only when the normalised text reaches the helper's minimum length. For
        /// example, with a minimum of 3, "ab" turns searching off and every row skips the text
        /// check. A re-filter is raised either way.
        /// </summary>
        public void OnSearch()
        {
            string replacedsearchText = _searchHelper.ApplyFilterRules(SearchText);
            IsSearching = replacedsearchText.Length >= _searchHelper.MinimumCharactersForSearch;
            RefreshFilterEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Order matters. The loop is cancelled and awaited first so its save can't overlap the
        /// final one. The final save runs before Clear, because an empty Entries makes
        /// ShouldUpdateCallHistory return false. Finally both timestamps are reset so the next
        /// session starts with nothing pending.
        /// </summary>
        public async Task OnLogOff()
        {
            if (this._callHistoryUpdaterCancellationTokenSource?.IsCancellationRequested == false)
            {
                this._callHistoryUpdaterCancellationTokenSource?.Cancel();
            }

            if (this._updateCallHistoryTask != null)
            {
                await _taskFactory.WhenAll(_updateCallHistoryTask);
                this._updateCallHistoryTask = null;
            }

            await this.BulkUpdateCallHistory();
            this.Clear(localOnly: true);
            this._entriesLastUpdated = null;
            this._entriesLastSaved = null;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Posts the newest SaveCallHistoryMaxDepth entries in one bulk request when
        /// ShouldUpdateCallHistory allows it. A non-success status or an exception leaves
        /// _entriesLastSaved unchanged, so the next tick tries again.
        /// </summary>
        private async Task BulkUpdateCallHistory()
        {
            if (this.ShouldUpdateCallHistory() == false)
            {
                return;
            }

            try
            {
                var parameters = new Dictionary<string, string>
                    {
                        { "cmd", "bulkCallHistoryProtoRecord" },
                        { "action", "callhistory" }
                    };

                // The time is taken before the post, so a change made while the request is in
                // flight stamps _entriesLastUpdated later than this and triggers another save on
                // the next tick.
                var saveTime = DateTime.Now;
                CallHistoryList protoCallHistorySaveList = this.MapToProtoCallHistorySaveList(Entries);
                StatusResponse<CallHistoryList> result = await _protobufService.PostAsync<CallHistoryList>(parameters, protoCallHistorySaveList, "Error Saving Bulk Call History");

                if (!result.IsSuccessStatusCode)
                {
                    _logService.Error("Call History Bulk Save Request errored with status " + result.StatusMsg);
                    return;
                }

                this._entriesLastSaved = saveTime;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Call History Bulk Save Request errored");
            }
        }

        /// <summary>
        /// Returns false after a cached-data login or with an invalid auth token, for an empty
        /// list, or when nothing has changed since load or logoff. Otherwise it returns true when
        /// no save has happened yet, or when the last change is newer than the last save. For
        /// example, changed at 10:05 and saved at 10:00 gives true; saved at 10:06 gives false.
        /// </summary>
        private bool ShouldUpdateCallHistory()
        {
            if (this._loginDataManager.LoggedInWithCachedData || this._softLoginService.IsAuthTokenInvalid)
            {
                return false;
            }

            if (Entries.Any() == false)
            {
                return false;
            }          
            
            if(this._entriesLastUpdated == null)
            {
                return false;
            }

            if (this._entriesLastSaved != null)
            {
                return this._entriesLastUpdated > this._entriesLastSaved;
            }

            return true;
        }
    }
}
