/*
 * Backs the Cloud Dialtone settings panel, where each bound setting writes straight through to the
 * user preference cache or to a service as soon as it changes. The property setters share one
 * pattern: they set the status to WaitingForConnect, start an async save, and in the continuation
 * either set Saved or restore the previous value and set Failed. OnLogin fills the properties from
 * the caches while saving is turned off, so that loading values does not send them back to the
 * server. OnLogoff turns saving off again before clearing the primary line.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.Controls.Notification;
using DrameNix.Common.PartialSave;
using DrameNix.Common.Wpf.Components;
using DrameNix.Common.Wpf.Services;
using DrameNix.Contracts.UserPreferences;
using QuabeVia.Components;
using C9CloudHub.Contracts.Services;
using Prism.Ioc;

namespace C9CallTypes.CloudDialTone.Wpf.Settings
{
    public class CloudDialtoneSettingsViewModel : DirtySelectableViewModelBase, ICloudDialtoneSettingsViewModel
    {
        /// <summary>
        /// Dependencies are assigned once in the constructor and never replaced.
        /// </summary>
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private bool _autoHold;
        private ICdtExtensionViewModel _primaryLine;
        private string _failMessage;
        /// <summary>
        /// Gates every write-through setter except IsOutlookSearchEnabled, which checks Selected
        /// instead. It is false during OnLogin and after OnLogoff.
        /// </summary>
        private bool _canSave;

        private bool _isOutlookSearchEnabled;
        private readonly IOutlookService _outlookService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;

        private double _digitTimerValue;
        private bool _latchingBoxOn;
        private bool _momentaryBoxOn;
        /// <summary>
        /// The main view is resolved lazily on the first use of CloseViewCommand rather than during
        /// construction.
        /// </summary>
        private readonly Lazy<ICloseableMainView> _mainViewModel;
        public ICommand CloseViewCommand => _mainViewModel.Value.CloseCommand;

        public ICdtManager CdtManager { get; }
        public ICloudHubService CloudHubService { get; }
        public IButtonBoardService ButtonBoardService { get; }

        public IButtonBoardPresenter ButtonBoardPresenter { get; }

        public CloudDialtoneSettingsViewModel(ILogService logService, ICdtManager cdtManager,
            IUserPreferenceCacheService userPreferenceCacheService, IOutlookService outlookService,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            ICloudHubService cloudHubService, IButtonBoardPresenter buttonBoardPresenter,
            IContainerProvider containerProvider, IButtonBoardService buttonBoardService
        )
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            CdtManager = cdtManager;
            _outlookService = outlookService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            ButtonBoardService = buttonBoardService;
            CloudHubService = cloudHubService;
            ButtonBoardPresenter = buttonBoardPresenter;
            _mainViewModel = new Lazy<ICloseableMainView>(() => containerProvider.Resolve<ICloseableMainView>());
            // These are the options offered for the digit timer: 3.5, then every whole number from
            // 4 to 30, which is 28 values in all.
            DigitTimes = new List<double>
            {
                3.5, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27,
                28, 29, 30
            };
        }

        public bool AutoHold
        {
            get => _autoHold;
            set
            {
                // Nothing is saved when the value did not change (SetProperty returns false) or
                // while values are being loaded.
                if (!SetProperty(ref _autoHold, value, nameof(AutoHold)) || _canSave == false) return;

                Saved = SaveStatus.WaitingForConnect;

                _userPreferenceCacheService.Pbx.AutoHold = _autoHold;
                _logService.Info($"CDT AutoHold {(value ? "enabled" : "disabled")}");
               
                // The whole Pbx section is serialized, and the reflection path tells the partial
                // save where that section sits.
                var changesToSave = _userPreferenceCacheService.Pbx.ToJson();
                _userPreferenceCacheService.PartialSaveAsync(changesToSave,
                    PartialSaveExtensions.GetReflectionPath(_userPreferenceCacheService.Pbx)).ContinueWith(
                    (task) =>
                    {
                        if (!task.Result)
                        {
                            // The rollback negates the current field. This assumes the field still
                            // holds the value that failed to save.
                            SetProperty(ref _autoHold, !_autoHold, nameof(AutoHold));
                            _userPreferenceCacheService.Pbx.AutoHold = _autoHold;

                            Saved = SaveStatus.Failed;

                            return;
                        }

                        Saved = SaveStatus.Saved;
                    });
            }
        }


        private bool _isDialTonePlaybackToneEnabled;

        /// <summary>
        /// Works like AutoHold, but stores the value in the General preferences section and logs
        /// through Kpi instead of Info.
        /// </summary>
        public bool IsDialTonePlaybackToneEnabled
        {
            get => _isDialTonePlaybackToneEnabled;
            set
            {
                if (!SetProperty(ref _isDialTonePlaybackToneEnabled, value, nameof(IsDialTonePlaybackToneEnabled)) ||
                    _canSave == false) return;

                Saved = SaveStatus.WaitingForConnect;

                _userPreferenceCacheService.General.IsDialTonePlaybackToneEnabled = _isDialTonePlaybackToneEnabled;
                _logService.Kpi($"DialPad playback tone is {(value ? "enabled" : "disabled")}");

                var changesToSave = _userPreferenceCacheService.General.ToJson();
                _userPreferenceCacheService.PartialSaveAsync(changesToSave,
                    PartialSaveExtensions.GetReflectionPath(_userPreferenceCacheService.General)).ContinueWith(
                    (task) =>
                    {
                        if (!task.Result)
                        {
                            SetProperty(ref _isDialTonePlaybackToneEnabled, !_isDialTonePlaybackToneEnabled, nameof(IsDialTonePlaybackToneEnabled));
                            _userPreferenceCacheService.General.IsDialTonePlaybackToneEnabled = _isDialTonePlaybackToneEnabled;

                            Saved = SaveStatus.Failed;

                            return;
                        }

                        Saved = SaveStatus.Saved;
                    });
            }
        }


        /// <summary>
        /// MomentaryBoxOn and LatchingBoxOn act as a pair of radio options. Only the option being
        /// switched on saves anything, so the false that arrives for the other option is just
        /// stored locally.
        /// </summary>
        public bool MomentaryBoxOn
        {
            get => _momentaryBoxOn;
            set
            {
                if (!SetProperty(ref _momentaryBoxOn, value, nameof(MomentaryBoxOn)) ||
                    _canSave == false) return;

                if (value)
                {
                    SaveBoxOnBehavior(BoxOnButtonBehavior.Momentary);
                }
            }
        }

        /// <summary>
        /// Writes the chosen behavior as an uppercase string, "MOMENTARY" or "LATCHING", into
        /// General, then saves that section.
        /// </summary>
        private void SaveBoxOnBehavior(BoxOnButtonBehavior behavior)
        {
            Saved = SaveStatus.WaitingForConnect;

            _userPreferenceCacheService.General.BoxOnBehavior =
                behavior == BoxOnButtonBehavior.Momentary ? "MOMENTARY" : "LATCHING";
            _logService.Info($"User set all Box-On buttons to {behavior}");

            var changesToSave = _userPreferenceCacheService.General.ToJson();
            _userPreferenceCacheService.PartialSaveAsync(changesToSave,
                PartialSaveExtensions.GetReflectionPath(_userPreferenceCacheService.General)).ContinueWith(
                (task) =>
                {
                    if (!task.Result)
                    {
                        // The rollback selects the option that was not chosen. For example, if a
                        // Momentary save fails, _latchingBoxOn becomes true (Momentary !=
                        // Latching), _momentaryBoxOn becomes false, and the cached string reverts
                        // to "LATCHING".
                        SetProperty(ref _latchingBoxOn, behavior != BoxOnButtonBehavior.Latching,
                            nameof(LatchingBoxOn));
                        SetProperty(ref _momentaryBoxOn, behavior != BoxOnButtonBehavior.Momentary,
                            nameof(MomentaryBoxOn));
                        _userPreferenceCacheService.General.BoxOnBehavior = _latchingBoxOn ? "LATCHING" : "MOMENTARY";


                        Saved = SaveStatus.Failed;

                        return;
                    }

                    Saved = SaveStatus.Saved;
                });
        }

        public bool LatchingBoxOn
        {
            get => _latchingBoxOn;
            set
            {
                if (!SetProperty(ref _latchingBoxOn, value, nameof(LatchingBoxOn)) ||
                    _canSave == false) return;
                if (value)
                {
                    SaveBoxOnBehavior(BoxOnButtonBehavior.Latching);
                }
            }
        }

        /// <summary>
        /// Changing the primary line goes through CdtManager instead of the preference cache. The
        /// manager receives both the new and the previous extension.
        /// </summary>
        public ICdtExtensionViewModel PrimaryLine
        {
            get => _primaryLine;
            set
            {
                // The previous line is captured before SetProperty overwrites it, so it can be
                // passed to the manager and restored if the save fails.
                var currentPrimaryLine = _primaryLine;
                if (!SetProperty(ref _primaryLine, value, nameof(PrimaryLine)) || _canSave == false) return;
                Saved = SaveStatus.WaitingForConnect;

                CdtManager.SetPrimaryExtension(_primaryLine, currentPrimaryLine).ContinueWith(
                    (task) =>
                    {
                        if (!task.Result)
                        {
                            // Only the view model's field reverts here. The manager is not called
                            // again.
                            SetProperty(ref _primaryLine, currentPrimaryLine, nameof(PrimaryLine));
                            Saved = SaveStatus.Failed;
                            return;
                        }

                        Saved = SaveStatus.Saved;
                    });
            }
        }

        public IList<double> DigitTimes { get; }

        /// <summary>
        /// This setter saves only while the view is Selected, not according to _canSave. The value
        /// goes through the Outlook service rather than the preference cache.
        /// </summary>
        public bool IsOutlookSearchEnabled
        {
            get => _isOutlookSearchEnabled;
            set
            {
                if (!SetProperty(ref _isOutlookSearchEnabled, value, nameof(IsOutlookSearchEnabled)) || !Selected)
                    return;

                SaveAppSettingsAsync();
            }
        }

        public double DigitTimerValue
        {
            get => _digitTimerValue;
            set
            {
                // The old value is captured before SetProperty so that a failed save can restore
                // both this property and the cache to it.
                var initialDigitTimer = _digitTimerValue;
                if (!SetProperty(ref _digitTimerValue, value, nameof(DigitTimerValue)) || _canSave == false) return;
                Saved = SaveStatus.WaitingForConnect;

                _userPreferenceCacheService.Pbx.DigitTimer = _digitTimerValue;

                var changesToSave = _userPreferenceCacheService.Pbx.ToJson();
                _userPreferenceCacheService.PartialSaveAsync(changesToSave,
                    PartialSaveExtensions.GetReflectionPath(_userPreferenceCacheService.Pbx)).ContinueWith(
                    (task) =>
                    {
                        if (!task.Result)
                        {
                            SetProperty(ref _digitTimerValue, initialDigitTimer, nameof(DigitTimerValue));
                            _userPreferenceCacheService.Pbx.DigitTimer = initialDigitTimer;
                            Saved = SaveStatus.Failed;
                            return;
                        }

                        Saved = SaveStatus.Saved;
                    });

                // This log line runs as soon as the save starts, before its result is known.
                _logService.Info($"PBX DigitTimer set to:  {value}");
            }
        }

        /// <summary>
        /// Uses async void because it is called from a property setter. The status ends as Failed
        /// if the Outlook service returns false and as Saved otherwise.
        /// </summary>
        private async void SaveAppSettingsAsync()
        {
            Saved = SaveStatus.WaitingForConnect;

            if (!await _outlookService.SaveAsync(IsOutlookSearchEnabled))
            {
                Saved = SaveStatus.Failed;
                return;
            }

            Saved = SaveStatus.Saved;
        }

        /// <summary>
        /// The setter is private, and nothing shown assigns FailMessage.
        /// </summary>
        public string FailMessage
        {
            get => _failMessage;
            private set { SetProperty(ref _failMessage, value, nameof(FailMessage)); }
        }

        /// <summary>
        /// The panel is visible only when the user's dial-tone product is CloudDialTone.
        /// Assignments to Visible are ignored.
        /// </summary>
        public override bool Visible
        {
            get => (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CloudDialTone);
            set { }
        }

        /// <summary>
        /// Every assignment below still raises a change notification for the view, but with
        /// _canSave false no setter starts a save. The one exception is IsOutlookSearchEnabled,
        /// which saves if the view is Selected.
        /// </summary>
        public void OnLogin()
        {
            _canSave = false;
            PrimaryLine = CdtManager.GetPrimaryExtension();
            AutoHold = _userPreferenceCacheService.Pbx.AutoHold;
            IsDialTonePlaybackToneEnabled = _userPreferenceCacheService.General.IsDialTonePlaybackToneEnabled;
            DigitTimerValue = _userPreferenceCacheService.Pbx.DigitTimer;
            IsOutlookSearchEnabled = _applicationSettingsCacheService.OutlookSearchEnabled;
            // Both box-on options are read from BoxOnButtonBehavior, so at most one of them is
            // true after login.
            LatchingBoxOn = _userPreferenceCacheService.General.BoxOnButtonBehavior == BoxOnButtonBehavior.Latching;
            MomentaryBoxOn = _userPreferenceCacheService.General.BoxOnButtonBehavior == BoxOnButtonBehavior.Momentary;
            // Saving is turned back on only after all values have loaded.
            _canSave = true;
        }

        public void OnLogoff()
        {
            // Saving is turned off first, so clearing PrimaryLine does not call
            // SetPrimaryExtension.
            _canSave = false;
            PrimaryLine = null;
        }

        public override bool OnUnloaded()
        {
            // The status is reset to WaitingForConnect when the view unloads, before the base
            // class runs.
            Saved = SaveStatus.WaitingForConnect;
            return base.OnUnloaded();
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
        }
    }
}
