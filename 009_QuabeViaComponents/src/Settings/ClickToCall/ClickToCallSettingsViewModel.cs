/*
 * Backs the click-to-call PBX settings page. OnLogin copies the primary line, domains, auto-hold,
 * port, MAC address and digit timer from the PBX manager and the user preference cache while
 * canSave is false, so loading triggers no saves. After that, each change to AutoHold, PrimaryLine
 * or DigitTimerValue is written straight through: the cache or PBX manager is updated, an
 * asynchronous save is started, and a false result rolls the field back and sets Saved to Failed.
 * Outlook search is saved separately through the Outlook service, and OnLogoff clears the loaded
 * values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Notification;
using DrameNix.Common.PartialSave;
using DrameNix.Contracts;
using QuabeVia.Components.Pbx;
using DalbeDex.Common.Components.Services.ExtensionServices;
using DalbeDex.Common.Components.Services.SipServices;
using Newtonsoft.Json;
using DalbeDex.Common.Components.Services.DirectoryServices;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.ClickToCall
{
    public class ClickToCallSettingsViewModel : DirtySelectableViewModelBase, IClickToCallSettingsViewModel
    {
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private bool _autoHold;
        private IExtension _primaryLine;
        private ObservableCollection<string> _domains;
        private string _port;
        private string _macAddress;
        /// <summary>
        /// Gate for write-through saving: false while OnLogin and OnLogoff assign values, and true
        /// only from the end of OnLogin until OnLogoff.
        /// </summary>
        private bool canSave;
        private bool _isOutlookSearchEnabled;
        private readonly IOutlookService _outlookService;
        private double _digitTimerValue;

        public ClickToCallSettingsViewModel(ILogService logService, IPbxManager pbxManager,
            IExtensionService extensionService, ISipConfigSettings sipConfigSettings,
            IUserPreferenceCacheService userPreferenceCacheService,
            IOutlookService outlookService,
            IApplicationSettingsCacheService applicationSettingsCacheService)
        {
            _logService = logService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _userPreferenceCacheService = userPreferenceCacheService;
            PbxManager = pbxManager;
            ExtensionService = extensionService;
            SipConfigSettings = sipConfigSettings;
            _outlookService = outlookService;
            // Digit timer choices: 3.5 followed by each whole number from 4 to 30, 28 entries in
            // all.
            DigitTimes = new List<double>
            {
                3.5, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30
            };
        }

        public bool IsOutlookSearchEnabled
        {
            get => _isOutlookSearchEnabled;
            set
            {
                // Saving depends on Selected rather than canSave, so the assignment in OnLoaded
                // also saves if the page is selected at that moment and the value changed.
                if (SetProperty(ref _isOutlookSearchEnabled, value))
                {
                    if (Selected)
                    {
                        SaveAppSettingsAsync();
                    }
                }
            }
        }

        public IPbxManager PbxManager { get; }
        public IExtensionService ExtensionService { get; }
        public ISipConfigSettings SipConfigSettings { get; }

        public bool AutoHold
        {
            get => _autoHold;
            set
            {
                if (SetProperty(ref _autoHold, value))
                {
                    // The cache's Pbx section is updated before it is serialised, so the JSON
                    // passed to PartialSaveAsync already carries the new value.
                    if (canSave)
                    {
                        Saved = SaveStatus.None;
                        _userPreferenceCacheService.Pbx.AutoHold = _autoHold;
                        _logService.Info("PBX AutoHold " + (value ? "enabled" : "disabled"));
                        var json = _userPreferenceCacheService.Pbx.ToJson();
                        _userPreferenceCacheService.PartialSaveAsync(json,
                            _userPreferenceCacheService.Pbx.GetReflectionPath()).ContinueWith(task =>
                        {
                            // On a false result the flag is flipped back. This restores the old
                            // value because a bool that just changed can only have come from the
                            // opposite state, and the cache is set to match.
                            if (!task.Result)
                            {
                                SetProperty(ref _autoHold, !_autoHold);
                                _userPreferenceCacheService.Pbx.AutoHold = _autoHold;
                                Saved = SaveStatus.Failed;
                            }
                        });
                    }
                }
            }
        }

        public IExtension PrimaryLine
        {
            get => _primaryLine;
            set
            {
                // Captured before SetProperty overwrites the field, so it can be passed to
                // SetDefaultExtension and restored if that call reports false.
                var previousPrimaryLine = _primaryLine;
                if (SetProperty(ref _primaryLine, value))
                {
                    if (canSave)
                    {
                        Saved = SaveStatus.None;
                        PbxManager.SetDefaultExtension(_primaryLine, previousPrimaryLine).ContinueWith(task =>
                        {
                            if (!task.Result)
                            {
                                SetProperty(ref _primaryLine, previousPrimaryLine);
                                Saved = SaveStatus.Failed;
                            }
                        });
                    }
                }
            }
        }

        public double DigitTimerValue
        {
            get => _digitTimerValue;
            set
            {
                // Same write-through as AutoHold; a failed save restores the captured previous
                // timer in both the field and the cache.
                var previousDigitTimer = _digitTimerValue;
                if (SetProperty(ref _digitTimerValue, value))
                {
                    if (canSave)
                    {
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
                            }
                        });
                        // Logged as soon as the save is started, before its outcome is known.
                        _logService.Info($"PBX DigitTimer set to:  {value}");
                    }
                }
            }
        }

        public ObservableCollection<string> Domains
        {
            get => _domains;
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
            // Shown only when the user's dial-tone product is ClickToCall; assignments are
            // ignored.
            get => _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.ClickToCall;
            set { }
        }

        public IList<double> DigitTimes { get; }

        public override void OnLoaded()
        {
            base.OnUnloaded();
            IsOutlookSearchEnabled = _applicationSettingsCacheService.OutlookSearchEnabled;
            base.OnLoaded();
        }

        /// <summary>
        /// Putting PbxManager.GetDefaultExtension into PrimaryLine here does not call
        /// SetDefaultExtension, because canSave stays false until the last line.
        /// </summary>
        public void OnLogin()
        {
            canSave = false;
            PrimaryLine = PbxManager.GetDefaultExtension();
            Domains = new ObservableCollection<string>(_userPreferenceCacheService.Pbx.Domains);
            AutoHold = _userPreferenceCacheService.Pbx.AutoHold;
            Port = _userPreferenceCacheService.Pbx.Port;
            MacAddress = _userPreferenceCacheService.Pbx.CiscoPhoneMacAddress;
            DigitTimerValue = _userPreferenceCacheService.Pbx.DigitTimer;
            canSave = true;
        }

        /// <summary>
        /// async void, so callers cannot await it. Saved goes to None and changes again only if
        /// SaveAsync returns false, to Failed.
        /// </summary>
        private async void SaveAppSettingsAsync()
        {
            Saved = SaveStatus.None;

            if (!await _outlookService.SaveAsync(IsOutlookSearchEnabled))
            {
                Saved = SaveStatus.Failed;
            }
        }

        /// <summary>
        /// canSave is cleared first so that nulling PrimaryLine does not push a change to the PBX
        /// manager. Domains is assigned only in OnLogin, which must have run before this.
        /// </summary>
        public void OnLogoff()
        {
            canSave = false;
            Domains.Clear();
            PrimaryLine = null;
            Port = null;
            MacAddress = null;
        }

        /// <summary>
        /// Leaving the page resets the save indicator.
        /// </summary>
        public override bool OnUnloaded()
        {
            Saved = SaveStatus.None;
            return base.OnUnloaded();
        }
    }
}
