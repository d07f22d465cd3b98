/*
 * Backs the cloud dial-tone settings page: primary line, auto-hold, digit timer, Outlook search
 * and a box-on behavior choice made through two paired flags. OnLogin loads the primary line from
 * the CDT manager and the rest from the preference and application caches while canSave is false,
 * so loading starts no preference saves. Later changes to AutoHold, PrimaryLine, DigitTimerValue
 * and the box-on pair each start an asynchronous save. Its continuation sets Saved to Succeed, or
 * rolls the field and cache back and sets Failed when the result is false. Outlook search is saved
 * through the Outlook service, gated on Selected.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DrameNix.Common.Components;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Notification;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.PartialSave;
using DrameNix.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DalbeDex.Common.Components.Services.ExtensionServices;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.Settings.ButtonBoard;
using Newtonsoft.Json;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.CloudDialtone
{
    public class CloudDialtoneSettingsViewModel : DirtySelectableViewModelBase, ICloudDialtoneSettingsViewModel
    {
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private bool _autoHold;
        private ICdtExtensionViewModel _primaryLine;
        private string _failMessage;
        /// <summary>
        /// Gate for write-through saving: false during OnLogin and after OnLogoff, and true only
        /// once OnLogin has finished.
        /// </summary>
        private bool canSave;
        private bool _isOutlookSearchEnabled;
        private readonly IOutlookService _outlookService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private double _digitTimerValue;
        /// <summary>
        /// LatchingBoxOn and MomentaryBoxOn are two halves of one choice. Only the flag switched to
        /// true starts a save, and the failure path writes both fields directly.
        /// </summary>
        private bool _latchingBoxOn;
        private bool _momentaryBoxOn;

        public CloudDialtoneSettingsViewModel(ILogService logService,
            ICdtManager cdtManager,
            IUserPreferenceCacheService userPreferenceCacheService,
            IOutlookService outlookService,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            ICloudHubService cloudHubService,
            IButtonBoardPresenter buttonBoardPresenter)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            CdtManager = cdtManager;
            _outlookService = outlookService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            CloudHubService = cloudHubService;
            ButtonBoardPresenter = buttonBoardPresenter;
            DigitTimes = new List<double>
            {
                3.5, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30
            };
        }

        public ICdtManager CdtManager { get; }
        public ICloudHubService CloudHubService { get; }
        public IButtonBoardPresenter ButtonBoardPresenter { get; }

        public bool AutoHold
        {
            get => _autoHold;
            set
            {
                if (SetProperty(ref _autoHold, value))
                {
                    // Saved goes to None, then to Succeed or Failed once the Pbx section's partial
                    // save completes. On failure the flag is flipped back and the cache is
                    // re-synced.
                    if (canSave)
                    {
                        Saved = SaveStatus.None;
                        _userPreferenceCacheService.Pbx.AutoHold = _autoHold;
                        _logService.Info("CDT AutoHold " + (value ? "enabled" : "disabled"));
                        var json = _userPreferenceCacheService.Pbx.ToJson();
                        _userPreferenceCacheService.PartialSaveAsync(json,
                            _userPreferenceCacheService.Pbx.GetReflectionPath()).ContinueWith(task =>
                        {
                            if (!task.Result)
                            {
                                SetProperty(ref _autoHold, !_autoHold);
                                _userPreferenceCacheService.Pbx.AutoHold = _autoHold;
                                Saved = SaveStatus.Failed;
                                return;
                            }

                            Saved = SaveStatus.Succeed;
                        });
                    }
                }
            }
        }

        public bool MomentaryBoxOn
        {
            get => _momentaryBoxOn;
            set
            {
                if (SetProperty(ref _momentaryBoxOn, value))
                {
                    if (canSave)
                    {
                        // Turning the option off never saves, so a switch between latching and
                        // momentary saves once, from whichever setter receives true.
                        if (value)
                        {
                            SaveBoxOnBehavior(BoxOnButtonBehavior.Momentary);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the General section's BoxOnBehavior as the string MOMENTARY for Momentary and
        /// LATCHING for any other value, then starts a partial save of that section.
        /// </summary>
        private void SaveBoxOnBehavior(BoxOnButtonBehavior behavior)
        {
            Saved = SaveStatus.None;
            _userPreferenceCacheService.General.BoxOnBehavior = behavior == BoxOnButtonBehavior.Momentary ? "MOMENTARY" : "LATCHING";
            _logService.Info($"User set all Box-On buttons to {behavior}");
            var json = _userPreferenceCacheService.General.ToJson();
            _userPreferenceCacheService.PartialSaveAsync(json,
                _userPreferenceCacheService.General.GetReflectionPath()).ContinueWith(task =>
            {
                // Rollback sets the fields through SetProperty directly, skipping the public
                // setters so no second save starts. For example, a failed save of Momentary sets
                // _latchingBoxOn true, _momentaryBoxOn false and BoxOnBehavior back to LATCHING; a
                // failed save of Latching does the reverse.
                if (!task.Result)
                {
                    SetProperty(ref _latchingBoxOn, !(behavior == BoxOnButtonBehavior.Latching));
                    SetProperty(ref _momentaryBoxOn, !(behavior == BoxOnButtonBehavior.Momentary));
                    _userPreferenceCacheService.General.BoxOnBehavior = _latchingBoxOn ? "LATCHING":"MOMENTARY"; 
                    Saved = SaveStatus.Failed;
                    return;
                }

                Saved = SaveStatus.Succeed;
            });
        }

        public bool LatchingBoxOn
        {
            get => _latchingBoxOn;
            set
            {
                if (SetProperty(ref _latchingBoxOn, value))
                {
                    if (canSave)
                    {
                        if (value)
                        {
                            SaveBoxOnBehavior(BoxOnButtonBehavior.Latching);
                        }
                    }
                }
            }
        }
        public ICdtExtensionViewModel PrimaryLine
        {
            get => _primaryLine;
            set
            {
                // The previous line is captured before SetProperty, so SetPrimaryExtension
                // receives both lines and the field can be restored if it reports false.
                var previousPrimaryLine = _primaryLine;
                if (SetProperty(ref _primaryLine, value))
                {
                    if (canSave)
                    {
                        Saved = SaveStatus.None;
                        CdtManager
                            .SetPrimaryExtension(_primaryLine, previousPrimaryLine)
                            .ContinueWith(task =>
                            {
                                if (!task.Result)
                                {
                                    SetProperty(ref _primaryLine, previousPrimaryLine);
                                    Saved = SaveStatus.Failed;
                                    return;
                                }

                                Saved = SaveStatus.Succeed;
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Digit timer choices: 3.5 and then each whole number from 4 to 30.
        /// </summary>
        public IList<double> DigitTimes { get; }

        public bool IsOutlookSearchEnabled
        {
            get => _isOutlookSearchEnabled;
            set
            {
                // Gated on Selected, not canSave, so the assignment in OnLogin also saves when the
                // page is selected and the value differs.
                if (SetProperty(ref _isOutlookSearchEnabled, value))
                {
                    if (Selected)
                    {
                        SaveAppSettingsAsync();
                    }
                }
            }
        }

        public double DigitTimerValue
        {
            get => _digitTimerValue;
            set
            {
                var previousDigitTimer = _digitTimerValue;
                if (SetProperty(ref _digitTimerValue, value))
                {
                    if (canSave)
                    {
                        // Same write-through as AutoHold; a failed save restores the captured
                        // previous timer in the field and in the cache.
                        Saved = SaveStatus.None;
                        _userPreferenceCacheService.Pbx.DigitTimer = _digitTimerValue;
                        var json = _userPreferenceCacheService.Pbx.ToJson();
                        _userPreferenceCacheService.PartialSaveAsync(json,
                            _userPreferenceCacheService.Pbx.GetReflectionPath()).ContinueWith(task =>
                        {
                            if (!task.Result)
                            {
                                SetProperty(ref _digitTimerValue, previousDigitTimer);
                                _userPreferenceCacheService.Pbx.DigitTimer = previousDigitTimer;
                                Saved = SaveStatus.Failed;
                                return;
                            }

                            Saved = SaveStatus.Succeed;
                        });
                        // Logged as soon as the save is started, before its outcome is known.
                        _logService.Info($"PBX DigitTimer set to:  {value}");
                    }
                }
            }
        }

        /// <summary>
        /// async void. Saved goes to None, then to Failed if SaveAsync returns false and to Succeed
        /// otherwise.
        /// </summary>
        private async void SaveAppSettingsAsync()
        {
            Saved = SaveStatus.None;

            if (!await _outlookService.SaveAsync(IsOutlookSearchEnabled))
            {
                Saved = SaveStatus.Failed;
                return;
            }

            Saved = SaveStatus.Succeed;
        }

        public string FailMessage
        {
            get => _failMessage;
            private set => SetProperty(ref _failMessage, value);
        }

        public override bool Visible
        {
            // Shown only when the user's dial-tone product is Cdt; assignments are ignored.
            get => _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Cdt;
            set { }
        }

        /// <summary>
        /// With canSave false, the primary line, auto-hold, digit timer and box-on assignments only
        /// update fields. Both box-on flags come from General.BoxOnButtonBehavior; if it is neither
        /// Latching nor Momentary, both end up false.
        /// </summary>
        public void OnLogin()
        {
            canSave = false;
            PrimaryLine = CdtManager.GetPrimaryExtension();
            AutoHold = _userPreferenceCacheService.Pbx.AutoHold;
            DigitTimerValue = _userPreferenceCacheService.Pbx.DigitTimer;
            IsOutlookSearchEnabled = _applicationSettingsCacheService.OutlookSearchEnabled;
            LatchingBoxOn = _userPreferenceCacheService.General.BoxOnButtonBehavior == BoxOnButtonBehavior.Latching;
            MomentaryBoxOn = _userPreferenceCacheService.General.BoxOnButtonBehavior == BoxOnButtonBehavior.Momentary;
            canSave = true;
        }

        public void OnLogoff()
        {
            // canSave is cleared first so that clearing PrimaryLine does not call
            // SetPrimaryExtension; the other values stay until the next OnLogin overwrites them.
            canSave = false;
            PrimaryLine = null;
        }

        public override bool OnUnloaded()
        {
            // Leaving the page resets the save indicator.
            Saved = SaveStatus.None;
            return base.OnUnloaded();
        }

        /// <summary>
        /// Only delegates to the base class.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();
        }
    }
}
