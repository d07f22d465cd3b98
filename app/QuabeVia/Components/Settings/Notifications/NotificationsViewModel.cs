/*
 * Holds the notification settings: ring tones and ring cadences for on-hook and off-hook calls,
 * the intercom pop-up flag and the recent-activity hang time. OnLoaded fills the properties from
 * the user preference cache and the button board cache with _userChange off, so loading does not
 * trigger saves. User edits are written back through two independent save paths, one
 * partial-saving the General preferences and one saving the button board. Each path allows one
 * request in flight and resends the latest value when that request finishes. A failed save sets
 * Saved to Failed and restores the last successfully saved values. Test rings are played and
 * stopped through the sound player on the notification device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Controls.Notification;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Converters;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.PartialSave;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using System.Windows.Input;
using C9Media;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;

namespace QuabeVia.Components.Settings.Notifications
{
    /// <summary>
    /// Because of [DataContract], Json.NET serializes only the [DataMember] properties into the
    /// save snapshots: both ring tones, the six cadence flags and IntercomPopupEnabled.
    /// </summary>
    [DataContract]
    public class NotificationsViewModel : SelectableViewModelBase, INotificationsViewModel
    {
        #region Fields

        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IButtonBoardPreferenceCacheService _buttonBoardPreferenceCacheService;
        private readonly ISoundPlayer _soundPlayer;
        private readonly IAudioDeviceManager _audioDeviceManager;

        /// <summary>
        /// The three OnHook flags form one group and the three OffHook flags another. Reload sets
        /// exactly one flag true in each group, and SaveAsync turns the true one into the cadence
        /// config string.
        /// </summary>
        bool _offHookContinuous;
        bool _offHookNone;
        bool _offHookSingle;
        bool _onHookContinuous;
        bool _onHookNone;
        bool _onHookSingle;
        int _recentActivityIndication;
        string _selectedRingToneOffHook;
        string _selectedRingToneOnHook;
        /// <summary>
        /// JSON of the last successful save; RollbackState reads it when a save fails.
        /// </summary>
        private string _savedJson;
        /// <summary>
        /// JSON of the newest requested state. It is compared with the JSON being saved to decide
        /// whether another save is needed.
        /// </summary>
        private string _latestJson;
        /// <summary>
        /// True while a preferences save is awaited. _rxSaving guards the button board save
        /// separately, so both saves can run at once.
        /// </summary>
        private bool _saving;

        private bool _rxSaving;

        /// <summary>
        /// Off while properties are filled from the caches, so the setters that save only do so for
        /// user edits.
        /// </summary>
        private bool _userChange;

        private SaveStatus _saved;

        #endregion

        #region Constructors

        #endregion

        #region Properties

        #endregion

        #region Constructors

        public NotificationsViewModel(IUserPreferenceCacheService userPreferenceCacheService,
            IRingtoneService ringtoneService, ISoundPlayer soundPlayer,
            IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService, 
            IAudioDeviceManager audioDeviceManager)
        {
            _audioDeviceManager = audioDeviceManager;
            _buttonBoardPreferenceCacheService = buttonBoardPreferenceCacheService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _soundPlayer = soundPlayer;

            // Ten fixed choices, from 0 to 60 seconds, for RecentActivityIndication.
            ActivityIndicationTimes = new List<ComboBoxTimePair>
            {
                new ComboBoxTimePair("0 Sec", 0),
                new ComboBoxTimePair("3 Sec", 3),
                new ComboBoxTimePair("6 Sec", 6),
                new ComboBoxTimePair("10 Sec", 10),
                new ComboBoxTimePair("15 Sec", 15),
                new ComboBoxTimePair("20 Sec", 20),
                new ComboBoxTimePair("30 Sec", 30),
                new ComboBoxTimePair("40 Sec", 40),
                new ComboBoxTimePair("50 Sec", 50),
                new ComboBoxTimePair("60 Sec", 60)
            };

            // Ring tone names come from the active ringtone keys. Reload falls back to a default
            // when a stored name is not in this list.
            RingTones = ringtoneService.ActiveRingtones.Keys.ToList();
            PlayTestAudioOnHook = new DelegateCommand(OnPlayTestAudioOnHook);
            PlayTestAudioOffHook = new DelegateCommand(OnPlayTestAudioOffHook);

            OnHookButtonFocusLost = new DelegateCommand(OnButtonLostFocusOnHook);
            OffHookButtonFocusLost = new DelegateCommand(OnButtonLostFocusOffHook);
            // The cadence flag setters never save, so these commands are what persist a cadence
            // change.
            OnHookCommand = new DelegateCommand(OnHook);
            OffHookCommand = new DelegateCommand(OffHook);
        }

        #endregion

        #region Properties

        #region Public Properties

        private bool _visible;
        public override bool Visible
        {
            get => _visible;
            set => SetProperty(ref _visible, value);
        }

        private void OnHook()
        {
            Save();
        }

        private void OffHook()
        {
            Save();
        }

        public ICommand OnHookCommand { get; set; }
        public ICommand OffHookCommand { get; set; }

        public int RecentActivityIndication
        {
            get { return _recentActivityIndication; }
            set
            {
                // Saves only when the value actually changed and the change came from the user.
                // The value goes to the button board, not to the user preferences.
                if (SetProperty(ref _recentActivityIndication, value) && _userChange)
                {
                    Saved = SaveStatus.None;
                    SaveRxActivity(value);
                }
            }
        }

        public List<string> RingTones { get; }

        public List<ComboBoxTimePair> ActivityIndicationTimes { get; set; }

        [DataMember]
        public string SelectedRingToneOnHook
        {
            get { return _selectedRingToneOnHook; }
            set
            {
                // SetProperty returns false for an unchanged value, so picking the same tone again
                // sends no save.
                if (SetProperty(ref _selectedRingToneOnHook, value) && _userChange)
                {
                    Save();
                }
            }
        }

        [DataMember]
        public string SelectedRingToneOffHook
        {
            get { return _selectedRingToneOffHook; }
            set
            {
                if (SetProperty(ref _selectedRingToneOffHook, value) && _userChange)
                {
                    Save();
                }
            }
        }

        [DataMember]
        public bool OnHookNone
        {
            get { return _onHookNone; }
            set { SetProperty(ref _onHookNone, value); }
        }

        [DataMember]
        public bool OnHookSingle
        {
            get { return _onHookSingle; }
            set { SetProperty(ref _onHookSingle, value); }
        }

        [DataMember]
        public bool OnHookContinuous
        {
            get { return _onHookContinuous; }
            set { SetProperty(ref _onHookContinuous, value); }
        }

        [DataMember]
        public bool OffHookNone
        {
            get { return _offHookNone; }
            set { SetProperty(ref _offHookNone, value); }
        }

        [DataMember]
        public bool OffHookSingle
        {
            get { return _offHookSingle; }
            set { SetProperty(ref _offHookSingle, value); }
        }

        [DataMember]
        public bool OffHookContinuous
        {
            get { return _offHookContinuous; }
            set { SetProperty(ref _offHookContinuous, value); }
        }

        private bool _intercomPopupEnabled;

        [DataMember]
        public bool IntercomPopupEnabled
        {
            get { return _intercomPopupEnabled; }
            set
            {
                if (SetProperty(ref _intercomPopupEnabled, value) && _userChange)
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// The status is shared by both save paths, so whichever save finishes last decides what is
        /// shown.
        /// </summary>
        public SaveStatus Saved
        {
            get { return _saved; }
            set { SetProperty(ref _saved, value); }
        }

        public ICommand PlayTestAudioOnHook { get; set; }
        public ICommand PlayTestAudioOffHook { get; set; }

        public ICommand OnHookButtonFocusLost { get; set; }
        public ICommand OffHookButtonFocusLost { get; set; }

        #endregion

        #region Private Properties

        /// <summary>
        /// Hang-time counterparts of _latestJson and _savedJson, in seconds.
        /// </summary>
        private int _latestRxActivity;
        private int _savedRxActivity;

        #endregion

        #endregion

        #region Methods

        #region Public Methods

        public override void OnLoaded()
        {
            Reload();
            // The button board stores the hang time as an unsigned value; it is cast to int for
            // RecentActivityIndication.
            ReloadRxActivity((int)_buttonBoardPreferenceCacheService.ButtonBoard.RxActivityHangTimeSec);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds all preference-backed properties from the cache and resets both JSON snapshots
        /// to that state. Passing saveFailed keeps the Failed status visible.
        /// </summary>
        private void Reload(bool saveFailed = false)
        {
            if (!saveFailed)
                //If our save failed, we don't want to delete the warning
                Saved = SaveStatus.None;
            _userChange = false;

            IntercomPopupEnabled = _userPreferenceCacheService.General.IcPopUp;

            // A stored tone that is missing from RingTones falls back to "Modern Ring 1"; the
            // off-hook tone falls back to "Plain Ring" the same way.
            SelectedRingToneOnHook =
                RingTones.IndexOf(_userPreferenceCacheService.General.OnHookRingTone) < 0
                    ? "Modern Ring 1"
                    : _userPreferenceCacheService.General.OnHookRingTone;

            // Clearing all three flags first leaves exactly one of them true. Any cadence other
            // than None or Single counts as Continuous.
            OnHookNone = false;
            OnHookSingle = false;
            OnHookContinuous = false;
            if (_userPreferenceCacheService.General.OnHookRing.Cadence() == RingCadence.None)
                OnHookNone = true;
            else if (_userPreferenceCacheService.General.OnHookRing.Cadence() == RingCadence.Single)
                OnHookSingle = true;
            else
                OnHookContinuous = true;

            SelectedRingToneOffHook =
                RingTones.IndexOf(_userPreferenceCacheService.General.OffHookRingTone) < 0
                    ? "Plain Ring"
                    : _userPreferenceCacheService.General.OffHookRingTone;

            OffHookNone = false;
            OffHookSingle = false;
            OffHookContinuous = false;
            if (_userPreferenceCacheService.General.OffHookRing.Cadence() == RingCadence.None)
                OffHookNone = true;
            else if (_userPreferenceCacheService.General.OffHookRing.Cadence() == RingCadence.Single)
                OffHookSingle = true;
            else
                OffHookContinuous = true;

            _userChange = true;
            base.OnLoaded();

            // Taken after loading, so both snapshots match the cache and the next save is compared
            // against that state.
            _savedJson = _latestJson = JsonConvert.SerializeObject(this);
        }
        
        private void ReloadRxActivity(int rxActivity)
        {
                // The chained assignment sets both counters and the property to one value. With
                // _userChange off, the setter does not start a save.
                _userChange = false;
                _savedRxActivity = _latestRxActivity = RecentActivityIndication = rxActivity;
                _userChange = true;
        }

        #region Play Test Ring

        /// <summary>
        /// Id of the test tone that is playing, or null when none is. It is kept so a later play or
        /// a focus loss can stop that tone.
        /// </summary>
        private int? _mediaId;

        /// <summary>
        /// Start playing test audio
        /// </summary>
        private void OnPlayTestAudioOnHook()
        {
            // Stopping first keeps at most one test tone running. The new tone plays once at
            // volume 100 on the notification device.
            TryStopTestTone();
            _mediaId = _soundPlayer.QuickPlay(SelectedRingToneOnHook, RingCadence.Single, 100.0f, _audioDeviceManager.NotificationDevice);
        }

        private void OnPlayTestAudioOffHook()
        {
            TryStopTestTone();
            _mediaId = _soundPlayer.QuickPlay(SelectedRingToneOffHook, RingCadence.Single, 100.0f, _audioDeviceManager.NotificationDevice);
        }

        private void OnButtonLostFocusOnHook()
        {
            TryStopTestTone();
        }

        private void OnButtonLostFocusOffHook()
        {
            TryStopTestTone();
        }

        private void TryStopTestTone()
        {
            if (_mediaId != null)
            {
                _soundPlayer.QuickStop(_audioDeviceManager.NotificationDevice, _mediaId.Value);
                _mediaId = null;
            }
        }

        #endregion

        #region Saving
        
        /// <summary>
        /// Clears the status, serializes the current properties and hands the JSON to the
        /// coalescing save.
        /// </summary>
        private void Save()
        {
            Saved = SaveStatus.None;
            Save(JsonConvert.SerializeObject(this));
        }
        
        /// <summary>
        /// Coalesces saves: while one save is in flight, later calls only record _latestJson. For
        /// example, tone A is being saved and the user picks B, then C. When A succeeds,
        /// currentData (A) differs from C, so C is saved next and B is never sent. SaveAsync copies
        /// the live properties, not serializedData.
        /// </summary>
        private async void Save(string serializedData)
        {
            _latestJson = serializedData;
            if (_saving) //Only a single save can go off at a time.
                return;

            string currentData = _latestJson;
            _saving = true;

            bool success = await SaveAsync();
            
            _saving = false;

            if (!success)
            {
                // RollbackState restores the cached General preferences from the last good
                // snapshot. Reload(true) then refills the properties from the cache while keeping
                // the Failed status.
                Saved = SaveStatus.Failed;
                RollbackState(JObject.Parse(_savedJson));
                Reload(true);
            }
            else //Save was successful
            {
                Saved = SaveStatus.Saved;
                _savedJson = currentData;  //Set the last successfully saved data

                //If data has changed since we began our save request, call save again
                if (currentData != _latestJson)
                    Save(_latestJson);
            }
        }

        /// <summary>
        /// Copies the properties into the cached General preferences and sends them as a partial
        /// save. If several flags in a group were true, the last one checked (Continuous) would
        /// win.
        /// </summary>
        private async Task<bool> SaveAsync()
        {
            _userPreferenceCacheService.General.IcPopUp = IntercomPopupEnabled;

            if (OnHookNone)
                _userPreferenceCacheService.General.OnHookRing = RingCadence.None.ToConfigString();
            if (OnHookSingle)
                _userPreferenceCacheService.General.OnHookRing = RingCadence.Single.ToConfigString();
            if (OnHookContinuous)
                _userPreferenceCacheService.General.OnHookRing = RingCadence.Continuous.ToConfigString();
            if (OffHookNone)
                _userPreferenceCacheService.General.OffHookRing = RingCadence.None.ToConfigString();
            if (OffHookSingle)
                _userPreferenceCacheService.General.OffHookRing = RingCadence.Single.ToConfigString();
            if (OffHookContinuous)
                _userPreferenceCacheService.General.OffHookRing = RingCadence.Continuous.ToConfigString();

            _userPreferenceCacheService.General.OnHookRingTone = SelectedRingToneOnHook;
            _userPreferenceCacheService.General.OffHookRingTone = SelectedRingToneOffHook;

            var serializedValues = _userPreferenceCacheService.General.ToJson();
            var reflectionPath = _userPreferenceCacheService.General.GetReflectionPath();
            return await _userPreferenceCacheService.PartialSaveAsync(serializedValues, reflectionPath);
        }

        /// <summary>
        /// Uses the same coalescing as Save(string), for the hang time. For example, 10 is saved,
        /// the user picks 20 and the save fails, so the cache and RecentActivityIndication both go
        /// back to 10.
        /// </summary>
        private async void SaveRxActivity(int rxActivity)
        {
            _latestRxActivity = rxActivity;
            if (_rxSaving) //Only a single save can go off at a time.
                return;

            int currentData = _latestRxActivity;
            _rxSaving = true;

            StatusResponse result = await SaveRxActivityAsync();

            _rxSaving = false;

            // A null response, or any status other than 200, counts as a failure.
            if (result == null || result.Status != 200)
            {
                Saved = SaveStatus.Failed;
                _buttonBoardPreferenceCacheService.ButtonBoard.RxActivityHangTimeSec = (uint)_savedRxActivity;
                ReloadRxActivity(_savedRxActivity);
             }
            else //Save was successful
            {
                Saved = SaveStatus.Saved;
                _savedRxActivity = currentData; //Set the last successfully saved data

                //If data has changed since we began our save request, call save again
                if (currentData != _latestRxActivity)
                    SaveRxActivity(_latestRxActivity);
            }
        }

        private async Task<StatusResponse> SaveRxActivityAsync()
        {
            // Reads the property at send time, not the value captured by SaveRxActivity. The
            // choices in ActivityIndicationTimes run from 0 to 60, so the uint cast stays in
            // range.
            _buttonBoardPreferenceCacheService.ButtonBoard.RxActivityHangTimeSec = (uint)RecentActivityIndication;
            return await _buttonBoardPreferenceCacheService.SaveAsync();
        }

        /// <summary>
        /// Writes the snapshot's values back into the cached General preferences only. The keys are
        /// the nameof property names, which match the serialized [DataMember] names.
        /// </summary>
        private void RollbackState(JObject jObject)
        {
            _userPreferenceCacheService.General.IcPopUp = (bool)jObject[nameof(IntercomPopupEnabled)];

            _userPreferenceCacheService.General.OnHookRingTone = (string)jObject[nameof(SelectedRingToneOnHook)];
            _userPreferenceCacheService.General.OffHookRingTone = (string)jObject[nameof(SelectedRingToneOffHook)];

            if ((bool)jObject[nameof(OnHookNone)])
                _userPreferenceCacheService.General.OnHookRing = RingCadence.None.ToConfigString();
            if ((bool)jObject[nameof(OnHookSingle)])
                _userPreferenceCacheService.General.OnHookRing = RingCadence.Single.ToConfigString();
            if ((bool)jObject[nameof(OnHookContinuous)])
                _userPreferenceCacheService.General.OnHookRing = RingCadence.Continuous.ToConfigString();
            if ((bool)jObject[nameof(OffHookNone)])
                _userPreferenceCacheService.General.OffHookRing = RingCadence.None.ToConfigString();
            if ((bool)jObject[nameof(OffHookSingle)])
                _userPreferenceCacheService.General.OffHookRing = RingCadence.Single.ToConfigString();
            if ((bool)jObject[nameof(OffHookContinuous)])
                _userPreferenceCacheService.General.OffHookRing = RingCadence.Continuous.ToConfigString();
        }

        #endregion
        #endregion
        #endregion

    }
}
