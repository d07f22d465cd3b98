/*
 * Holds the observable state of one call-well call: PBX identifiers, far-end naming, conference
 * and privacy flags, audio device and volume, and recording markers. Settable properties go
 * through Prism's SetProperty. Setters whose value feeds a computed property (ContactName,
 * ShowPrivacy, IsConference, UniqueCallIdentifier) also raise change notification for that
 * property, so bindings see the derived value move with its inputs. Assigning CallState drives
 * most behaviour: it refreshes the display properties, may unlink a target speed dial, passes the
 * old and new state to the base class's hold-recall and hold-timer logic, and pushes the stored
 * volume to the call manager on reaching Connected. A string extension at the end compares remote
 * tags by the segment after the first '~'.
 */
using MineTra.Contracts;
using DalbeDex.Common.Models;
using DrariRia.Dto;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Pbx.Models;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using DalbeDex.Common.Components.Services.ExtensionServices;
using DrameNix.Common.Components.Core;

namespace DalbeDex.Common.Components.CallManager
{
    /// <summary>
    /// Exposes itself through Underlying and always reports CallType.CallWell, so consumers of
    /// IPbxCallItem work directly on this model.
    /// </summary>
    public class CallModel : CallModelBase, IPbxCallItem, ICallModeStateHolder
    {
        private CallUiStates _callState;
        private Extension _callExtension;
        private string _callId;
        private string _connectionStoreUniqueId;
        private int _connectionId;
        private string _ucId;
        private string _ts;
        private int _callRecFileCounter = 1;
        /// <summary>
        /// Starts at -1, outside the 0–100 range the Volume setter clamps to, so the first
        /// assignment of any value always counts as a change and raises notification.
        /// </summary>
        private int _volume = -1;
        private string _callInstanceId = "";
        private string _dialedNumber;
        private bool _isFavorite;
        private PhoneNumberType _phoneNumberType;
        private string _globalCallId;
        private bool _isMuted;
        private bool _showPrivacy;
        private CallStartAction _callStartAction;
        private CallStopReasons _callStopReasons;
        private AudioDeviceTarget _deviceTarget;
        private string _farendArName;
        private string _farEndContactName;
        private string _connectedNumber;
        private int _callFailedStatus;
        private long _contactId;
        private bool _isPrivacyOn;
        private bool _isBarged;
        private bool _is4WayConference;
        private bool _isActiveOnUi;
        private string _dialogId;
        private CallModel _otherConferenceCall;
        private int _conferenceCallLine;
        private bool _isInJoinConference;
        private bool _is3WayConference;
        private string _postDial;
        private bool _pendingInvite;
        private string _recordingFile;
        private IDialPadItem _lineAppearance;
        private IDialPadItem _speedDial;
        private bool _isPriorityOn;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;
        private readonly ITaskFactory _taskFactory;
        private IEnumerable<ExtendedSipInstance> _extendedSipInstances;
        private bool _isFarendConference;
        private bool _rememberDevice;
        private bool _remoteLocked;
        private int _outputVolume;
        private string _nonCiscoDisplayInstanceId;

        public CallModel(IUserPreferenceCacheService userPreferenceCacheService,
                        ITaskFactory taskFactory, IDispatcherProvider dispatcherProvider,
                        ICallManager callManager, IAudioDeviceManager audioDeviceManager,
                        int recordingRotationDelay,
                        IExtensionInfoCacheService extensionInfoCacheService) :
                        base(taskFactory, dispatcherProvider, callManager)
        {
            AudioDeviceManager = audioDeviceManager;
            _extensionInfoCacheService = extensionInfoCacheService;
            // Starts as an empty list rather than null so ActiveInstance can call Any() on a
            // freshly built call.
            ExtendedSipInstances = new List<ExtendedSipInstance>();
            _userPreferenceCacheService = userPreferenceCacheService;
            _taskFactory = taskFactory;
            // Read once at construction; a later change to the preference does not update calls
            // that already exist.
            IsExtension = _userPreferenceCacheService.Pbx.ShowExtensionOrName == "Extension";
            // A fresh GUID per instance; C9RefNum returns this same value.
            ConnectionStoreUniqueId = Guid.NewGuid().ToString();
            // The initial audio device is whatever the audio device manager reports as default for
            // call-well calls at the moment the call object is created.
            DeviceTarget = audioDeviceManager.GetDefaultDevice(CallType.CallWell);
        }

        public IDialPadItem LineAppearance
        {
            get => _lineAppearance;
            set => SetProperty(ref _lineAppearance, value);
        }

        public IDialPadItem SpeedDial
        {
            get => _speedDial;
            set => SetProperty(ref _speedDial, value);
        }

        public bool IsSharedLineGenerated { get; set; }

        public bool IsTransferLeg1Completing { get; set; }

        public IAudioDeviceManager AudioDeviceManager { get; }

        public int Volume
        {
            get => _volume;
            set
            {
                // Clamps into 0–100 before storing, e.g. 150 becomes 100 and -5 becomes 0.
                var newVolume = Math.Max(0, Math.Min(100, value));
                // The call manager is told only when the stored value actually changes and the
                // call is Connected; a volume set earlier is applied by the CallState setter when
                // the call reaches Connected.
                if (SetProperty(ref _volume, newVolume))
                    if (CallState == CallUiStates.Connected)
                    {
                        CallManager.SetVolume(this, DeviceTarget, _volume);
                    }
            }
        }

        public override string GetExtensionNumber()
        {
            return Extension;
        }

        /// <summary>
        /// Gets or sets the Call extension.
        /// </summary>
        /// <value>
        /// The Call extension.
        /// </value>
        public override Extension CallExtension
        {
            get => _callExtension;

            set
            {
                // UniqueCallIdentifier is built from this extension's Number, so its binding is
                // refreshed whenever the extension changes.
                if (SetProperty(ref _callExtension, value))
                    RaisePropertyChanged(nameof(UniqueCallIdentifier));
            }
        }

        public string ConnectionStoreUniqueId
        {
            get => _connectionStoreUniqueId;
            set => SetProperty(ref _connectionStoreUniqueId, value);
        }

        public int ConnectionId
        {
            get => _connectionId;
            set => SetProperty(ref _connectionId, value);
        }

        public string UcId
        {
            get => _ucId;
            set => SetProperty(ref _ucId, value);
        }

        public string Ts
        {
            get => _ts;
            set => SetProperty(ref _ts, value);
        }

        public int CallRecFileCounter
        {
            get => _callRecFileCounter;
            set => SetProperty(ref _callRecFileCounter, value);
        }

        public string DialedNumber
        {
            get => _dialedNumber;
            set => SetProperty(ref _dialedNumber, value);
        }

        public CallStartAction CallStartAction
        {
            get => _callStartAction;
            set => SetProperty(ref _callStartAction, value);
        }

        public CallStopReasons CallStopReasons
        {
            get => _callStopReasons;
            set => SetProperty(ref _callStopReasons, value);
        }

        public IEnumerable<ExtendedSipInstance> ExtendedSipInstances
        {
            get => _extendedSipInstances;
            set => SetProperty(ref _extendedSipInstances, value);
        }

        public void StopCall()
        {
            // Resets the duration start to default(DateTime), undoing the stamp that CallConnected
            // writes.
            CallDurationStartTime = new DateTime();
        }

        public AudioDeviceTarget DeviceTarget
        {
            get => _deviceTarget;
            set => SetProperty(ref _deviceTarget, value);
        }

        public long ContactId
        {
            get => _contactId;
            set => SetProperty(ref _contactId, value);
        }

        public string RecordingFile
        {
            get => _recordingFile;
            set => SetProperty(ref _recordingFile, value);
        }

        public string FarendArName
        {
            get
            {
                // Falls back to FarEndContactName whenever no separate name has been stored, so a
                // null or empty value here is never returned while a contact name exists.
                if (!string.IsNullOrEmpty(_farendArName))
                {
                    return _farendArName;
                }

                return FarEndContactName;
            }
            set => SetProperty(ref _farendArName, value);
        }

        public string FarEndContactName
        {
            get => _farEndContactName;

            set
            {
                // ContactName is raised even for "Conference", because it shows FarEndContactName
                // for non-conference calls.
                if (SetProperty(ref _farEndContactName, value))
                {
                    RaisePropertyChanged(nameof(ContactName));
                    // Any name other than the literal "Conference" clears the far-end conference
                    // flag and copies itself into FarendArName, e.g. "Bob" sets FarendArName to
                    // "Bob". The value "Conference" leaves both untouched, so the last real name
                    // stays in FarendArName.
                    if (!_farEndContactName.Equals("Conference"))
                    {
                        IsFarendConference = false;
                        FarendArName = _farEndContactName;
                    }
                }
            }
        }

        public bool IsFarendConference
        {
            get => _isFarendConference;
            set
            {
                if (SetProperty(ref _isFarendConference, value))
                {
                    RaisePropertyChanged(nameof(IsConference));
                    RaisePropertyChanged(nameof(ContactName));
                }
            }
        }

        public ContactInfo TargetSpeedDial { get; set; }

        public bool TargetSpeedDialUnlinked { get; set; }

        public string ConnectedNumber
        {
            get => _connectedNumber;
            set => SetProperty(ref _connectedNumber, value);
        }

        /// <summary>
        /// False when no extension is assigned, not an exception.
        /// </summary>
        public bool AllowFloat => CallExtension?.ButtonBoardFloatEnabled == true;

        public string GetContactNumber()
        {
            // Uses the same masking test as ContactName but returns "Privacy" instead of a name.
            // Active-on-UI calls and the held states OnHold, HeldOther and HeldPark always show
            // the real number.
            if (ShowPrivacy && !IsActiveOnUi && CallState != CallUiStates.OnHold && CallState != CallUiStates.HeldOther && CallState != CallUiStates.HeldPark)
            {
                return "Privacy";
            }

            // Conference calls have no single connected number, so they yield an empty string.
            if (!IsConference)
            {
                return ConnectedNumber;
            }
            return string.Empty;
        }

        public int CallFailedStatus
        {
            get => _callFailedStatus;
            set => SetProperty(ref _callFailedStatus, value);
        }

        /// <summary>
        /// Call Id received from the Pbx
        /// </summary>
        public string CallId
        {
            get => _callId;
            set => SetProperty(ref _callId, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is favorite.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is favorite; otherwise, <c>false</c>.
        /// </value>
        public bool IsFavorite
        {
            get => _isFavorite;
            set => SetProperty(ref _isFavorite, value);
        }

        /// <summary>
        /// Gets or sets the type of the phone number.
        /// </summary>
        /// <value>
        /// The type of the phone number.
        /// </value>
        public PhoneNumberType PhoneNumberType
        {
            get => _phoneNumberType;
            set => SetProperty(ref _phoneNumberType, value);
        }

        /// <summary>
        /// Gets or sets the global call id.
        /// </summary>
        /// <value>
        /// The global call id.
        /// </value>
        public string GlobalCallId
        {
            get => _globalCallId;

            set
            {
                // UniqueCallIdentifier concatenates this id with CallExtension?.Number, and null
                // parts concatenate as empty, e.g. "abc" plus extension number "201" gives
                // "abc201". Changes to either input raise its notification.
                if (SetProperty(ref _globalCallId, value))
                    RaisePropertyChanged(nameof(UniqueCallIdentifier));
            }
        }

        /// <summary>
        /// Gets the unique call identifier.
        /// </summary>
        /// <value>
        /// The unique call identifier.
        /// </value>
        public string UniqueCallIdentifier => GlobalCallId + CallExtension?.Number;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is muted.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is muted; otherwise, <c>false</c>.
        /// </value>
        public override bool IsMuted
        {
            get => _isMuted;
            set => SetProperty(ref _isMuted, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether [Remote Lock].
        /// </summary>
        /// <value>
        /// <c>true</c> if [Remote Lock]; otherwise, <c>false</c>.
        /// </value>
        public override bool RemoteLocked
        {
            get => _remoteLocked;
            set
            {
                // ShowPrivacy returns true whenever RemoteLocked is set, so both it and
                // ContactName are re-announced on a change.
                if (SetProperty(ref _remoteLocked, value))
                {
                    RaisePropertyChanged(nameof(ShowPrivacy));
                    RaisePropertyChanged(nameof(ContactName));
                }
            }
        }

        /// <summary>
        /// Gets the vc name.
        /// </summary>
        /// <value>
        /// The vc name.
        /// </value>
        public string VcName => $"{"cDt"}-{CallStartTime:yyyyMMdd}-{CallStartTime:hhmmss}";

        /// <summary>
        /// Gets a value indicating whether [show privacy].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show privacy]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowPrivacy
        {
            get
            {
                // A remote lock overrides the stored flag and every call state.
                if (RemoteLocked)
                {
                    return true;
                }

                // In these ringing, dialling and held states privacy is never shown unless
                // remote-locked, whatever _showPrivacy holds.
                if ((CallState == CallUiStates.Ringing) || (CallState == CallUiStates.Outgoing) ||
                    (CallState == CallUiStates.Dialling) || (CallState == CallUiStates.RemoteHeld) ||
                    (CallState == CallUiStates.OnHold))
                {
                    return false;
                }
                return _showPrivacy;
            }

            set
            {
                if (SetProperty(ref _showPrivacy, value))
                {
                    RaisePropertyChanged(nameof(ContactName));
                }
            }
        }

        public override CallUiStates CallState
        {
            get => _callState;

            set
            {
                // Captured before SetProperty overwrites the field, because the hold-recall and
                // hold-timer helpers act on the transition, not just the new state.
                var preState = _callState;
                if (SetProperty(ref _callState, value))
                {
                    // ContactName and ShowPrivacy both read CallState, so they are re-announced on
                    // every real state change.
                    RaisePropertyChanged(nameof(ContactName));
                    RaisePropertyChanged(nameof(ShowPrivacy));
                    TryCleanTargetSpeedDial();
                    // Runs before TryHoldTimer; on leaving hold both clear CallHoldStartTime, and
                    // on entering hold only TryHoldTimer stamps it.
                    TryStartHoldRecall(preState, value);
                    TryHoldTimer(preState, value);
                    // Re-applies the last stored volume on reaching Connected, so a value set
                    // while ringing or dialling takes effect once audio flows.
                    if (CallState == CallUiStates.Connected)
                    {
                        CallManager.SetVolume(this, DeviceTarget, _volume);
                    }
                }
            }
        }

        /// <summary>
        /// Marks a linked target speed dial as unlinked once the call is locally held or fails.
        /// Nothing here sets TargetSpeedDialUnlinked back to false.
        /// </summary>
        private void TryCleanTargetSpeedDial()
        {
            if (TargetSpeedDial is not null)
            {
                if (_callState == CallUiStates.LocalHeld || _callState == CallUiStates.Failed)
                {
                    TargetSpeedDialUnlinked = true;
                }
            }
        }

        /// <summary>
        /// Gets the name of the contact.
        /// </summary>
        /// <value>
        /// The name of the contact.
        /// </value>
        public string ContactName
        {
            get
            {
                // Masks the name as "Private" only when privacy applies, the call is not active on
                // the UI, and it is not in OnHold, HeldOther or HeldPark. Otherwise a conference
                // of any kind shows "Conference" and a plain call shows FarEndContactName.
                if (ShowPrivacy && !IsActiveOnUi && CallState != CallUiStates.OnHold && CallState != CallUiStates.HeldOther && CallState != CallUiStates.HeldPark)
                {
                    return "Private";
                }
                if (!IsConference)
                {
                    return FarEndContactName;
                }
                return "Conference";
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is barged.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is barged; otherwise, <c>false</c>.
        /// </value>
        public bool IsBarged
        {
            get => _isBarged;
            set => SetProperty(ref _isBarged, value);
        }

        public bool IsExtension { get; }
        /// <summary>
        /// Reads the cache service's list on every access, so it reflects later cache updates.
        /// </summary>
        public List<ExtensionInfo> ExtensionInfos => _extensionInfoCacheService.Extensions;

        public string CallInstanceId
        {
            get => _callInstanceId;
            set => SetProperty(ref _callInstanceId, value);
        }

        public string NonCiscoDisplayInstanceId
        {
            get => _nonCiscoDisplayInstanceId;
            set => SetProperty(ref _nonCiscoDisplayInstanceId, value);
        }
        public string DialogId
        {
            get => _dialogId;
            set => SetProperty(ref _dialogId, value);
        }

        public CallModel OtherConferenceCall
        {
            get => _otherConferenceCall;
            set => SetProperty(ref _otherConferenceCall, value);
        }

        public bool Is4WayConference
        {
            get => _is4WayConference;
            set
            {
                if (SetProperty(ref _is4WayConference, value))
                {
                    RaisePropertyChanged(nameof(IsConference));
                    RaisePropertyChanged(nameof(ContactName));
                }
            }
        }

        public int ConferenceCallLine
        {
            get => _conferenceCallLine;
            set => SetProperty(ref _conferenceCallLine, value);
        }

        public bool IsInJoinConference
        {
            get => _isInJoinConference;
            set => SetProperty(ref _isInJoinConference, value);
        }

        public bool IsPendingInvite
        {
            get => _pendingInvite;
            set => SetProperty(ref _pendingInvite, value);
        }

        public bool ShouldRememberDevice
        {
            get => _rememberDevice;
            set => SetProperty(ref _rememberDevice, value);
        }

        public bool CallRecordingActive { get; set; }

        /// <summary>
        /// True if any one of the three conference flags is set; each of their setters raises
        /// IsConference.
        /// </summary>
        public bool IsConference => Is3WayConference || Is4WayConference || IsFarendConference;

        public string Extension => CallExtension?.Key;

        public string DisplayExtension
        {
            get
            {
                // An empty or null DisplayName falls back to the extension Number, e.g.
                // DisplayName "" and Number "201" gives "201".
                return string.IsNullOrEmpty(CallExtension.DisplayName) ? CallExtension.Number : CallExtension.DisplayName;
            }
        }

        public IPbxCallItem Underlying => this;

        public string ActiveInstance
        {
            get
            {
                // Only a call active on the UI reports an instance, and then always the first
                // extended SIP instance's CallInstanceId; otherwise an empty string.
                if (IsActiveOnUi && ExtendedSipInstances.Any())
                {
                    return ExtendedSipInstances.ElementAt(0).CallInstanceId;
                }

                return string.Empty;
            }
        }

        public bool IsPrivacyOn
        {
            get => _isPrivacyOn;
            set => SetProperty(ref _isPrivacyOn, value);
        }

        public bool IsPriorityOn => CallExtension.Priority;

        public int InstanceId => -1;

        public bool IsActiveOnUi
        {
            get => _isActiveOnUi;

            set
            {
                if (SetProperty(ref _isActiveOnUi, value))
                {
                    RaisePropertyChanged(nameof(ContactName));
                }
            }
        }

        public bool Is3WayConference
        {
            get => _is3WayConference;
            set
            {
                if (SetProperty(ref _is3WayConference, value))
                {
                    RaisePropertyChanged(nameof(ContactName));
                    RaisePropertyChanged(nameof(IsConference));
                }
            }
        }

        public string PostDial
        {
            get => _postDial;
            set => SetProperty(ref _postDial, value);
        }

        public CallType CallType => CallType.CallWell;

        public bool GetIsReadyForCallWell()
        {
            return CallState.IsCallWellReady();
        }

        public int DisplayVolume
        {
            get => _outputVolume;
            set => SetProperty(ref _outputVolume, value);
        }

        public string C9RefNum => ConnectionStoreUniqueId;

        public bool StartArExists { get; set; }

        public bool StopArExists { get; set; }

        /// <summary>
        /// Test-and-set: the first call returns false and sets StartArExists, and every later call
        /// returns true until ResetStartArFlag clears it.
        /// </summary>
        public bool CheckStartArExits()
        {
            if (StartArExists)
            {
                return true;
            }
            StartArExists = true;
            return false;
        }

        /// <summary>
        /// Same test-and-set pattern for the stop marker, cleared by ResetStopArFlag.
        /// </summary>
        public bool CheckStopArExists()
        {
            if (StopArExists)
            {
                return true;
            }
            StopArExists = true;
            return false;
        }

        public void ResetStartArFlag()
        {
            StartArExists = false;
        }

        public void ResetStopArFlag()
        {
            StopArExists = false;
        }
    }

    public static class RemoteTagExtensions
    {
        /// <summary>
        /// Two non-blank tags match when equal as a whole, or when the segments after their first
        /// '~' are equal. Example: "x~tag1~y" and "tag1" compare "tag1" with "tag1" and match.
        /// </summary>
        public static bool IsSameRemoteTag(this string currentRemoteTag, string remoteTag)
        {
            // Exact ordinal equality of two non-blank tags settles the match before any splitting.
            if (!string.IsNullOrWhiteSpace(currentRemoteTag) && !string.IsNullOrWhiteSpace(remoteTag) && currentRemoteTag.Equals(remoteTag))
            {
                return true;
            }
            // A null, empty or whitespace tag on either side never matches, even when both are
            // blank.
            if (string.IsNullOrWhiteSpace(currentRemoteTag) || string.IsNullOrWhiteSpace(remoteTag))
            {
                return false;
            }

            var curRemote = currentRemoteTag;
            if (curRemote.Contains("~"))
            {
                // Takes element 1 of the split, the text between the first and second '~', e.g.
                // "a~b~c" yields "b" and "abc~" yields "".
                curRemote = currentRemoteTag.Split('~')[1];
            }

            var remote = remoteTag;
            if (remote.Contains("~"))
            {
                remote = remote.Split('~')[1];
            }

            // A tag without '~' is compared whole against the other side's segment.
            return curRemote.Equals(remote);
        }
    }
}
