/*
 * Holds the observable state of one PBX call for the UI. Most properties go through SetProperty,
 * and when a value changes they also raise notifications for the properties derived from it, such
 * as ContactName, ShowPrivacy, IsConference and UniqueCallIdentifier. The CallState setter is the
 * hub. On a change it refreshes the display properties, may mark the speed-dial target as
 * unlinked, runs the hold recall and hold timer helpers with the old and new state, and pushes the
 * stored volume to the call manager once the call is connected. Volume is clamped to 0–100 and
 * mirrored into IsButtonMuted, which the mute toggle command flips while remembering the prior
 * level.
 */
#region <Using Directives>
using System;
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Services.ExtensionServices.Models;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Contacts;
using Prism.Commands;
using System.Windows.Input;
using C9CallTypes.Pbx.Contracts;

// ReSharper disable InconsistentNaming
#endregion

namespace C9CallTypes.Pbx.Services.CallManager
{
    public class CallModel : CallModelBase, ICallModel
    {
        /// <summary>
        /// The recordingRotationDelay argument is not stored. ConnectionStoreUniqueId starts as a
        /// fresh GUID, so two models built this way get different C9RefNum values. DeviceTarget
        /// starts as the default PBX device.
        /// </summary>
        public CallModel(IUserPreferenceCacheService userPreferenceCacheService, ITaskFactory taskFactory, IDispatcherProvider dispatcherProvider, ICallManager callManager, IAudioDeviceManager audioDeviceManager, int recordingRotationDelay, IExtensionInfoCacheService extensionInfoCacheService, ILogService logService) 
            : base(taskFactory, dispatcherProvider, callManager)
        {
            AudioDeviceManager = audioDeviceManager;
            _extensionInfoCacheService = extensionInfoCacheService;
            ExtendedSipInstances = new List<ExtendedSipInstance>();
            _userPreferenceCacheService = userPreferenceCacheService;
            _taskFactory = taskFactory;
            _logService = logService;
            // IsExtension is get-only, so this preference is read once; a later change to the
            // preference does not affect an existing call model.
            IsExtension = _userPreferenceCacheService.Pbx.ShowExtensionOrName == "Extension";
            ConnectionStoreUniqueId = Guid.NewGuid().ToString();
            DeviceTarget = audioDeviceManager.GetDefaultDevice(CallType.Pbx);
            ToggleMuteButtonVolumeCommand = new DelegateCommand(ToggleMuteButtonVolume);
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

        public ICommand ToggleMuteButtonVolumeCommand { get; }

        /// <summary>
        /// Changed only by the Volume setter, so it always reflects whether the last accepted
        /// volume was zero.
        /// </summary>
        public bool IsButtonMuted
        {
            get => _isButtonMuted;
            private set => SetProperty(ref _isButtonMuted, value);
        }

        /// <summary>
        /// Values are clamped before storing: 150 becomes 100 and -5 becomes 0. SetProperty returns
        /// false when the clamped value equals the stored one, so repeating a value neither resends
        /// it nor touches IsButtonMuted. While the call is not connected, the level is only stored;
        /// the CallState setter sends it when the state becomes CallConnected.
        /// </summary>
        public int Volume
        {
            get => _volume;
            set
            {
                var newVolume = Math.Max(0, Math.Min(100, value));
                if (SetProperty(ref _volume, newVolume))
                {
                    if (CallState == CallUiStates.CallConnected)
                    {
                        CallManager.SetVolume(this, DeviceTarget, _volume);
                    }
                    IsButtonMuted = newVolume == 0;
                }
            }
        }

        /// <summary>
        /// Mute saves the current Volume in _previousVolume and sets it to 0. Unmute restores the
        /// saved level, or 20 when the saved level is below 1. That happens when the volume was
        /// muted by dragging the slider to 0, or was still the initial -1. Example: at 45, mute
        /// gives _previousVolume 45 and Volume 0, and the next toggle restores 45.
        /// </summary>
        private void ToggleMuteButtonVolume()
        {
            if (IsButtonMuted)
            {
                if (_previousVolume < 1)
                {
                    Volume = 20;
                }
                else
                {
                    Volume = _previousVolume;
                }

                // Clearing the saved level means a later unmute after the slider was dragged to 0
                // falls back to 20 instead of an old level.
                _previousVolume = 0;
                _logService.Kpi("Quick unmute used on volume slider in context menu");
            }
            else
            {
                _previousVolume = Volume;
                Volume = 0;
                _logService.Kpi("Quick mute used on volume slider in context menu");
            }
        }

        public override string GetExtensionNumber()
        {
            return Extension;
        }

        /// <summary>
        /// UniqueCallIdentifier includes the extension number, so it is re-announced whenever the
        /// extension changes.
        /// </summary>
        public override IExtension CallExtension
        {
            get => _callExtension;
            set
            {
                if (SetProperty(ref _callExtension, value))
                {
                    RaisePropertyChanged(nameof(UniqueCallIdentifier));
                }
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
        
        /// <summary>
        /// Initialised to an empty list in the constructor so ActiveInstance can call Any() before
        /// instances arrive.
        /// </summary>
        public IEnumerable<IExtendedSipInstance> ExtendedSipInstances
        {
            get => _extendedSipInstances;
            set => SetProperty(ref _extendedSipInstances, value);
        }


        /// <summary>
        /// Only resets CallDurationStartTime to DateTime.MinValue; CallState is left unchanged.
        /// </summary>
        public void StopCall()
        {
            CallDurationStartTime = DateTime.MinValue;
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

        /// <summary>
        /// Falls back to FarEndContactName when no separate name has been set or it was set to null
        /// or empty.
        /// </summary>
        public string FarendArName
        {
            get
            {
                return string.IsNullOrEmpty(_farendArName) ? FarEndContactName : _farendArName;
            }
            set => SetProperty(ref _farendArName, value);
        }

        /// <summary>
        /// A change to any name other than "Conference" clears IsFarendConference and copies the
        /// name into FarendArName. Setting "Conference" leaves both untouched. A changed value must
        /// be non-null, since Equals is called on it.
        /// </summary>
        public string FarEndContactName
        {
            get => _farEndContactName;
            set
            {
                if (SetProperty(ref _farEndContactName, value))
                {
                    RaisePropertyChanged(nameof(ContactName));
                    if(!_farEndContactName.Equals("Conference"))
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
                if(SetProperty(ref _isFarendConference, value))
                {
                    RaisePropertyChanged(nameof(IsConference));
                    RaisePropertyChanged(nameof(ContactName));
                }
            }
        }

        public IContactInfo TargetSpeedDial {get; set;}
        public bool TargetSpeedDialUnlinked {get;set;}

        public string ConnectedNumber
        {
            get => _connectedNumber;
            set => SetProperty(ref _connectedNumber, value);
        }

        /// <summary>
        /// A null CallExtension gives false. A non-null extension must implement ILineAttributes,
        /// or the cast throws InvalidCastException.
        /// </summary>
        public bool AllowFloat
        {
            get => ((ILineAttributes)CallExtension)?.ButtonBoardFloatEnabled ?? false;
        }

        /// <summary>
        /// Uses the same privacy test as ContactName. A private call shows "Privacy" unless it is
        /// active on the UI or in Conference4Way, CallFailed or CallStopping. Otherwise a
        /// conference yields an empty string and other calls yield ConnectedNumber.
        /// </summary>
        public string GetContactNumber()
        {
            if (ShowPrivacy && !IsActiveOnUi && CallState != CallUiStates.Conference4Way && CallState != CallUiStates.CallFailed && CallState != CallUiStates.CallStopping)
            {
                return "Privacy";
            }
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

        public string CallId
        {
            get => _callId;
            set => SetProperty(ref _callId, value);
        }

        public bool IsFavorite
        {
            get => _isFavorite;
            set => SetProperty(ref _isFavorite, value);
        }

        public PhoneNumberType PhoneNumberType
        {
            get => _phoneNumberType;
            set => SetProperty(ref _phoneNumberType, value);
        }

        public string GlobalCallId
        {
            get => _globalCallId;
            set
            {
                if (SetProperty(ref _globalCallId, value))
                {
                    RaisePropertyChanged(nameof(UniqueCallIdentifier));
                }
            }
        }

        /// <summary>
        /// Concatenates with no separator, so GlobalCallId "abc" and extension "1001" give
        /// "abc1001". With no extension the result is just GlobalCallId.
        /// </summary>
        public string UniqueCallIdentifier => GlobalCallId + CallExtension?.Number;

        public override bool IsMuted
        {
            get => _isMuted;
            set => SetProperty(ref _isMuted, value);
        }

        /// <summary>
        /// RemoteLocked forces ShowPrivacy to true, so both ShowPrivacy and ContactName are
        /// re-announced when it changes.
        /// </summary>
        public override bool RemoteLocked
        {
            get => _remoteLocked;
            set
            {
                if (SetProperty(ref _remoteLocked, value))
                {
                    RaisePropertyChanged(nameof(ShowPrivacy));
                    RaisePropertyChanged(nameof(ContactName));
                }
            }
        }

        /// <summary>
        /// Uses the prefix cDt, then the start date as yyyyMMdd, then the time with a 12-hour hh
        /// and no AM/PM marker. For example, 14:05:09 renders as 020509, the same as 02:05:09.
        /// </summary>
        public string VcName => String.Format("{0}-{1:yyyyMMdd}-{2:hhmmss}","cDt", CallStartTime, CallStartTime);

        /// <summary>
        /// RemoteLocked takes priority. Otherwise privacy is suppressed while idle, on hold,
        /// waiting or in a 3- or 4-way conference, and the stored flag applies in other states.
        /// Because the result depends on CallState, the CallState setter re-announces it.
        /// </summary>
        public bool ShowPrivacy
        {
            get
            {
                if (RemoteLocked)
                {
                    return true;
                }

                if (CallState == CallUiStates.NotCalling || CallState == CallUiStates.Conference3Way || CallState == CallUiStates.CallWaiting || CallState == CallUiStates.CallHolding || CallState == CallUiStates.Conference4Way)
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

        /// <summary>
        /// The privacy check comes first, so a private call shows "Private" even during a
        /// conference. Conference detection comes next, and FarEndContactName is the last fallback.
        /// </summary>
        public string ContactName
        {
            get
            {
                if (ShowPrivacy && !IsActiveOnUi && CallState != CallUiStates.Conference4Way && CallState != CallUiStates.CallFailed && CallState != CallUiStates.CallStopping)
                {
                    return "Private";
                }
                if(!IsConference)
                {
                    return FarEndContactName;
                }  
                return "Conference";
            }
        }

        public bool IsBarged
        {
            get => _isBarged;
            set => SetProperty(ref _isBarged, value);
        }

        public bool IsExtension { get; }

        public List<ExtensionInfo> ExtensionInfos => _extensionInfoCacheService.Extensions;

        public string CallInstanceId
        {
            get => _callInstanceId;
            set => SetProperty(ref _callInstanceId, value);
        }

        public string  NonCiscoDisplayInstanceId
        {
            get => _nonCiscoDisplayInstanceId;
            set => SetProperty(ref _nonCiscoDisplayInstanceId, value);
        }

        public string DialogId
        {
            get => _dialogId;
            set => SetProperty(ref _dialogId, value);
        }

        public ICallModel OtherConferenceCall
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
        /// oldState is captured before SetProperty overwrites _callState so the hold helpers can
        /// see the transition. Sending the volume on reaching CallConnected applies any level set
        /// while the call was still being set up.
        /// </summary>
        public override CallUiStates CallState
        {
            get => _callState;
            set
            {
                var oldState = _callState;
                if (SetProperty(ref _callState, value))
                {
                    RaisePropertyChanged(nameof(ContactName));
                    RaisePropertyChanged(nameof(ShowPrivacy));
                    TryCleanTargetSpeedDial();
                    TryStartHoldRecall(oldState, value);
                    TryHoldTimer(oldState, value);
                    if(CallState == CallUiStates.CallConnected)
                    {
                        CallManager.SetVolume(this, DeviceTarget, _volume);
                    }
                }
            }
        }

        /// <summary>
        /// Only sets the unlinked flag, on CallStopped or CallRinging; TargetSpeedDial itself is
        /// kept.
        /// </summary>
        private void TryCleanTargetSpeedDial()
        {
            if(TargetSpeedDial != null)
            {
                if(_callState == CallUiStates.CallStopped || _callState == CallUiStates.CallRinging)
                {
                    TargetSpeedDialUnlinked = true;
                }
            }
        }


        /// <summary>
        /// Three independent flags feed this, and each of their setters raises IsConference.
        /// </summary>
        public bool IsConference => Is3WayConference || Is4WayConference || IsFarendConference;

        public string Extension => CallExtension?.Number;

        /// <summary>
        /// Requires a non-null CallExtension. An empty DisplayName falls back to the extension
        /// number.
        /// </summary>
        public string DisplayExtension
        {
            get 
            {
                if(String.IsNullOrEmpty(CallExtension.DisplayName))
                {
                    return CallExtension.Number;  
                }
                else
                {
                    return CallExtension.DisplayName;
                }
            }
        }

        public IPbxCallItem Underlying => this;

        /// <summary>
        /// Only the call active on the UI reports an instance, namely the first SIP instance's id;
        /// any other case returns an empty string.
        /// </summary>
        public string ActiveInstance
        {
            get
            {
                if(IsActiveOnUi)
                {
                    if(ExtendedSipInstances.Any())
                    {
                        return ExtendedSipInstances.ElementAt(0).CallInstanceId;
                    }
                }
                return string.Empty;
            }
        }

        public bool IsPrivacyOn
        {
            get => _isPrivacyOn;
            set => SetProperty(ref _isPrivacyOn, value);
        }

        /// <summary>
        /// CallExtension must be non-null and implement ILineAttributes, or this throws.
        /// </summary>
        public bool IsPriorityOn => ((ILineAttributes)CallExtension).Priority;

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

        public CallType CallType => CallType.Pbx;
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
        /// Works as a test-and-set. The first call after a reset returns false and sets the flag,
        /// and later calls return true until ResetStartArFlag clears it.
        /// </summary>
        public bool CheckStartArExits()
        {
            if (StartArExists)
            {
                return true;
            }
            else
            {
                StartArExists = true;
                return false;
            }
        }

        /// <summary>
        /// Same test-and-set as CheckStartArExits, using StopArExists and ResetStopArFlag.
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

        readonly IUserPreferenceCacheService _userPreferenceCacheService;
        readonly IExtensionInfoCacheService _extensionInfoCacheService;
        readonly ITaskFactory _taskFactory;
        protected readonly ILogService _logService;
        IEnumerable<IExtendedSipInstance> _extendedSipInstances;
        CallUiStates _callState;
        private bool _isPriorityOn;
        /// <summary>
        /// Starts at 1, not 0.
        /// </summary>
        private int _callRecFileCounter = 1;
        IExtension _callExtension;
        /// <summary>
        /// -1 lies outside the clamped range, so the first Volume assignment always counts as a
        /// change. Until then, a connect sends -1 to SetVolume.
        /// </summary>
        private int _volume = -1;
        string _callId;
        string _connectionStoreUniqueId;
        int _connectionId;
        string _ucId;
        string _ts;
        string _dialedNumber;
        bool _isFavorite;
        PhoneNumberType _phoneNumberType;
        string _globalCallId;
        bool _isFarendConference;
        bool _isMuted;
        /// <summary>
        /// Holds the level saved at quick mute; 0 means none is saved.
        /// </summary>
        int _previousVolume;
        string _callInstanceId = "";
        bool _isButtonMuted;
        bool _rememberDevice;
        bool _remoteLocked;
        bool _showPrivacy;
        CallStartAction _callStartAction;
        CallStopReasons _callStopReasons;
        AudioDeviceTarget _deviceTarget;
        string _farendArName;
        string _farEndContactName;
        string _connectedNumber;
        int _callFailedStatus;
        long _contactId;
        bool _isPrivacyOn;
        bool _isBarged;
        int _outputVolume;
        string _nonCiscoDisplayInstanceId;
        bool _is4WayConference;
        bool _isActiveOnUi;
        string _dialogId;
        ICallModel _otherConferenceCall;
        int _conferenceCallLine;
        bool _isInJoinConference;
        bool _is3WayConference;
        string _postDial;
        bool _pendingInvite;
        string _recordingFile;
        IDialPadItem _lineAppearance;
        IDialPadItem _speedDial;
    }
}
