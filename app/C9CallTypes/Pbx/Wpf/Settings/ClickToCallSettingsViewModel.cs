/*
 * View model for the PBX click-to-call settings page: it holds the user's PBX preferences, writes
 * each edit back through the user preference cache, the PBX manager or the Outlook service, and
 * reports progress through Saved. Each persisted setter follows the same path: mark
 * WaitingForConnect, update the cache, start an async save, then mark Valid, or roll the field and
 * cache back and mark Invalid. _canSave gates those saves, so OnLogin can load values without
 * writing them back and OnLogoff can clear them. OnLogin is expected before OnLogoff, since
 * Domains is only created there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9CallTypes.Pbx.Services.PbxServices;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Notification;
using DrameNix.Common.PartialSave;
using DrameNix.Common.Wpf.Components;
using DrameNix.Common.Wpf.Services;
using QuabeVia.Components;

namespace C9CallTypes.Pbx.Wpf.Settings
{
    public class ClickToCallSettingsViewModel : DirtySelectableViewModelBase, IClickToCallSettingsViewModel
    {
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        /// <summary>
        /// Resolved only when CloseViewCommand is first read.
        /// </summary>
        private readonly Lazy<ICloseableMainView> _mainViewModel;
        private bool _autoHold;
        private IExtension _primaryLine;
        private ObservableCollection<string> _domains;
        private string _port;
        private string _macAddress;
        /// <summary>
        /// False until OnLogin finishes and again after OnLogoff; while false, setters update the
        /// fields and raise change notifications without saving.
        /// </summary>
        private bool _canSave;
        private bool _isOutlookSearchEnabled;
        private readonly IOutlookService _outlookService;
        private double _digitTimerValue;
        private bool _isDialTonePlaybackToneEnabled;

        public IPbxManager PbxManager { get; }

        public IExtensionService ExtensionService { get; }

        public ISipConfigSettings SipConfigSettings { get; }

        public ICommand CloseViewCommand => _mainViewModel.Value.CloseCommand;

        public ClickToCallSettingsViewModel(ILogService logService, IPbxManager pbxManager, IExtensionService extensionService, ISipConfigSettings sipConfigSettings, IUserPreferenceCacheService userPreferenceCacheService, IOutlookService outlookService, IApplicationSettingsCacheService applicationSettingsCacheService, Lazy<ICloseableMainView> mainViewModel)
        {
            _logService = logService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _mainViewModel = mainViewModel;
            _userPreferenceCacheService = userPreferenceCacheService;
            PbxManager = pbxManager;
            ExtensionService = extensionService;
            SipConfigSettings = sipConfigSettings;
            _outlookService = outlookService;
            // Choices offered for the digit timer: 3.5, then every whole number from 4 to 30, for
            // 28 entries.
            DigitTimes = new List<double>
            {
                3.5, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20,
                21, 22, 23, 24, 25, 26, 27, 28, 29, 30
            };
        }

        public bool IsOutlookSearchEnabled
        {
            get => _isOutlookSearchEnabled;
            set
            {
                // Unlike the other settings, this one is gated by Selected rather than _canSave
                // and saves through the Outlook service.
                if (SetProperty(ref _isOutlookSearchEnabled, value) && Selected)
                {
                    SaveAppSettingsAsync();
                }
            }
        }

        public bool IsDialTonePlaybackToneEnabled
        {
            get => _isDialTonePlaybackToneEnabled;
            set
            {
                // Saves only when the value really changed and after login population has
                // finished.
                if (!SetProperty(ref _isDialTonePlaybackToneEnabled, value) || !_canSave) return;
                Saved = SaveStatus.WaitingForConnect;
                _userPreferenceCacheService.General.IsDialTonePlaybackToneEnabled = _isDialTonePlaybackToneEnabled;
                _logService.Kpi($"DialPad playback tone is {(value ? "enabled" : "disabled")}");
                // The whole General section is serialized and partially saved at its reflection
                // path, not just this flag.
                var json = _userPreferenceCacheService.General.ToJson();
                _userPreferenceCacheService.PartialSaveAsync(json, _userPreferenceCacheService.General.GetReflectionPath())
                    .ContinueWith(task =>
                    {
                        // A false result undoes the change. Negating the field restores the
                        // pre-set value because it changed exactly once; for example, enabling and
                        // then failing leaves the field and cache false and Saved Invalid.
                        if (!task.Result)
                        {
                            SetProperty(ref _isDialTonePlaybackToneEnabled, !_isDialTonePlaybackToneEnabled);
                            _userPreferenceCacheService.General.IsDialTonePlaybackToneEnabled =
                                _isDialTonePlaybackToneEnabled;
                            Saved = SaveStatus.Invalid;
                        }
                        else
                        {
                            Saved = SaveStatus.Valid;
                        }

                    });
            }
        }
        
        public bool AutoHold
        {
            get => _autoHold;
            set
            {
                // Same save-and-rollback path as the dial tone flag, but against the Pbx section.
                if (SetProperty(ref _autoHold, value) && _canSave)
                {
                    Saved = SaveStatus.WaitingForConnect;
                    _userPreferenceCacheService.Pbx.AutoHold = _autoHold;
                    _logService.Info($"PBX AutoHold {(value ? "enabled" : "disabled")}");
                    var json = _userPreferenceCacheService.Pbx.ToJson();
                    _userPreferenceCacheService.PartialSaveAsync(json, _userPreferenceCacheService.Pbx.GetReflectionPath())
                        .ContinueWith(task =>
                        {
                            if (!task.Result)
                            {
                                SetProperty(ref _autoHold, !_autoHold);
                                _userPreferenceCacheService.Pbx.AutoHold = _autoHold;
                                Saved = SaveStatus.Invalid;
                            }
                            else
                            {
                                Saved = SaveStatus.Valid;
                            }

                        });
                }
            }
        }

        public IExtension PrimaryLine
        {
            get => _primaryLine;
            set
            {
                // Captured before SetProperty so the manager receives both lines and the old one
                // can be restored if the change is refused.
                var previousPrimaryLine = _primaryLine;
                if (SetProperty(ref _primaryLine, value) && _canSave)
                {
                    Saved = SaveStatus.WaitingForConnect;
                    PbxManager.SetDefaultExtension(_primaryLine, previousPrimaryLine)
                        .ContinueWith(task =>
                        {
                            if (!task.Result)
                            {
                                // Only the field is rolled back here.
                                SetProperty(ref _primaryLine, previousPrimaryLine);
                                Saved = SaveStatus.Invalid;
                            }
                            else
                            {
                                Saved = SaveStatus.Valid;
                            }
                        });
                }
            }
        }

        

        public double DigitTimerValue
        {
            get => _digitTimerValue;
            set
            {
                // Kept for rollback, since a failed save must restore the exact earlier number
                // rather than a negation.
                var previousDigitTimer = _digitTimerValue;
                if (SetProperty(ref _digitTimerValue, value) && _canSave)
                {
                    Saved = SaveStatus.WaitingForConnect;
                    _userPreferenceCacheService.Pbx.DigitTimer = _digitTimerValue;
                    var json = _userPreferenceCacheService.Pbx.ToJson();
                    _userPreferenceCacheService.PartialSaveAsync(json, _userPreferenceCacheService.Pbx.GetReflectionPath())
                        .ContinueWith(task =>
                        {
                            if (!task.Result)
                            {
                                SetProperty(ref _digitTimerValue, previousDigitTimer);
                                _userPreferenceCacheService.Pbx.DigitTimer = previousDigitTimer;
                                Saved = SaveStatus.Invalid;
                            }
                            else
                            {
                                Saved = SaveStatus.Valid;

                            }
                        });
                    // Logged right after the save starts, before its outcome is known.
                    _logService.Info($"PBX DigitTimer set to:  {value}");
                }
            }
        }
        public ObservableCollection<string> Domains
        {
            get => _domains;
            // Private setters: only OnLogin and OnLogoff change these three values.
            private set => SetProperty(ref _domains, value);
        }

        public string Port
        {
            get => _port;
            private set => SetProperty(ref _port, value);
        }

        public string MacAddress
        {
            get => _macAddress;
            private set => SetProperty(ref _macAddress, value);
        }

        public override bool Visible
        {
            // Shown only when the dial tone product is PbxContactCenter; assignments are ignored.
            get => _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.PbxContactCenter;
            set { }
        }

        public IList<double> DigitTimes { get; }

        public override void OnLoaded()
        {
            // Calls the base class OnUnloaded, not this class's override, then reloads the Outlook
            // flag, which saves only if it changed while Selected.
            base.OnUnloaded();
            IsOutlookSearchEnabled = _applicationSettingsCacheService.OutlookSearchEnabled;
            base.OnLoaded();
        }

        public void OnLogin()
        {
            // Off while loading, so none of the assignments below trigger a save or a
            // SetDefaultExtension call; saving is re-enabled only after every field is filled.
            _canSave = false;
            PrimaryLine = PbxManager.GetDefaultExtension();
            // A new collection is built from the cached domains, so later edits to it do not touch
            // the cache's list.
            Domains = new ObservableCollection<string>(_userPreferenceCacheService.Pbx.Domains);
            AutoHold = _userPreferenceCacheService.Pbx.AutoHold;
            IsDialTonePlaybackToneEnabled = _userPreferenceCacheService.General.IsDialTonePlaybackToneEnabled;
            Port = _userPreferenceCacheService.Pbx.Port;
            MacAddress = _userPreferenceCacheService.Pbx.CiscoPhoneMacAddress;
            DigitTimerValue = _userPreferenceCacheService.Pbx.DigitTimer;
            _canSave = true;
        }

        /// <summary>
        /// Async void: the setter does not wait for it, so the outcome is visible only through
        /// Saved.
        /// </summary>
        private async void SaveAppSettingsAsync()
        {
            Saved = SaveStatus.WaitingForConnect;
            if (!await _outlookService.SaveAsync(IsOutlookSearchEnabled))
            {
                Saved = SaveStatus.Invalid;
                return;
            }

            Saved = SaveStatus.Valid;
        }

        public void OnLogoff()
        {
            // Turned off first so that clearing PrimaryLine does not ask the manager to change the
            // default extension; AutoHold, the tone flag and DigitTimerValue keep their values.
            _canSave = false;
            Domains.Clear();
            PrimaryLine = null;
            Port = null;
            MacAddress = null;
        }

        public override bool OnUnloaded()
        {
            // Marks Saved as waiting before the base unload runs.
            Saved = SaveStatus.WaitingForConnect;
            return base.OnUnloaded();
        }
    }
}
