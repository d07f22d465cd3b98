/*
 * Edits the per-extension line appearance options (button label, ringtone, ring cadence, volume,
 * priority, the two hold recall flags and pop-up) and writes them back to the extension's info.
 * The constructor fills the option lists and then calls Setup. Setup copies the extension's
 * current values into the bound properties and into a matching set of _original fields. Each
 * property setter then calls UpdateCanSave, which enables saving only while some value differs
 * from its original. Save copies the bound values onto the extension info, sends it through the
 * extension info cache service and, on success, asks the view model to apply the settings.
 */
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using Prism.Commands;
using System.Threading.Tasks;
using System.Windows.Input;
using C9CallTypes.Pbx.Utility;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;

namespace C9CallTypes.Pbx.AdvancedSettings;

public class PbxLineAppearanceSettings : Settings
{
    private readonly IUserPreferenceCacheService _userPreferenceCacheService;
    private readonly IExtensionInfoCacheService _extensionInfoCacheService;
    /// <summary>
    /// Holds the whole selected ringtone pair; its setter passes only the Key on to
    /// SelectedRingTone, and only that Key is compared and saved.
    /// </summary>
    private KeyValuePair<string, string> _selectedRingToneKv;
    /// <summary>
    /// True while Setup fills the properties, so that UpdateCanSave does nothing until every
    /// original value has been recorded.
    /// </summary>
    private bool _isSetup;
    private string _label;
    private string _selectedRingTone;
    private string _selectedRingCadence;
    private int _ringToneVolume;
    private bool _priority;
    private bool _iHoldRecall;
    private bool _uHoldRecall;
    private bool _popUp;

    /// <summary>
    /// These are the values loaded in Setup; UpdateCanSave compares the live properties with them
    /// to decide whether anything changed.
    /// </summary>
    private string _originalLabel;
    private string _originalRingtone;
    private string _originalSelectedRingCadence;
    private int _originalRingToneVolume;
    private bool _originalPriority;
    private bool _originalIHoldRecall;
    private bool _originalUHoldRecall;
    private bool _originalPopUp;
    private string _originalSelectedRingTone;

    public PbxLineAppearanceSettings(PbxExtensionAppearanceViewModel viewModel, IRingtoneService ringtoneService,
        IUserPreferenceCacheService userPreferenceCacheService, IExtensionInfoCacheService extensionInfoCacheService, ICloudHubService cloudHubService)
    {
        _userPreferenceCacheService = userPreferenceCacheService;
        _extensionInfoCacheService = extensionInfoCacheService;
        ViewModel = viewModel;
        RingCadences = RingCadenceExtensions.CadenceOptions;

        RingTones = ringtoneService.ActiveRingtones;

        // The latching option is shown only when the cloud hub reports at least one device.
        ShowLatchingOption = cloudHubService.GetDevices().Any();

        // Setup reads RingTones and RingCadences, so it must run after both are assigned; its
        // First() and [0] fallbacks throw if either source is empty.
        Setup();

        // Both commands go through the RingToneVolume setter, so each one also refreshes CanSave;
        // the volume range used here runs from 0 to 100.
        MuteAttributeVolume = new DelegateCommand(() => { RingToneVolume = 0; });
        MaxAttributeVolume = new DelegateCommand(() => { RingToneVolume = 100; });
    }

    public bool ShowLatchingOption { get; set; }

    public ICommand MuteAttributeVolume { get; }

    public ICommand MaxAttributeVolume { get; }

    public PbxExtensionAppearanceViewModel ViewModel { get; }

    public List<string> RingCadences { get; set; }

    public Dictionary<string, string> RingTones { get; set; }
    public override void RevertLabel()
    {
    }

    public string Label
    {
        get => _label;
        set
        {
            if (SetProperty(ref _label, value))
            {
                UpdateCanSave();
            }
        }
    }

    /// <summary>
    /// Setting a pair with a different Key also updates SelectedRingTone; setting an equal pair
    /// again changes nothing.
    /// </summary>
    public KeyValuePair<string, string> SelectedRingToneKV
    {
        get => _selectedRingToneKv;
        set
        {
            if (SetProperty(ref _selectedRingToneKv, value))
            {
                SelectedRingTone = value.Key;
            }
        }
    }

    public string SelectedRingTone
    {
        get => _selectedRingTone;
        set
        {
            if (SetProperty(ref _selectedRingTone, value))
            {
                UpdateCanSave();
            }
        }
    }

    public string SelectedRingCadence
    {
        get => _selectedRingCadence;
        set
        {
            if (SetProperty(ref _selectedRingCadence, value))
            {
                UpdateCanSave();
            }
        }
    }

    public int RingToneVolume
    {
        get => _ringToneVolume;
        set
        {
            if (SetProperty(ref _ringToneVolume, value))
            {
                UpdateCanSave();
            }
        }
    }

    public bool Priority
    {
        get => _priority;
        set
        {
            if (SetProperty(ref _priority, value))
            {
                UpdateCanSave();
            }
        }
    }

    public bool IHoldRecall
    {
        get => _iHoldRecall;
        set
        {
            if (SetProperty(ref _iHoldRecall, value))
            {
                UpdateCanSave();
            }
        }
    }

    public bool UHoldRecall
    {
        get => _uHoldRecall;
        set
        {
            if (SetProperty(ref _uHoldRecall, value))
            {
                UpdateCanSave();
            }
        }
    }

    public bool PopUp
    {
        get => _popUp;
        set
        {
            if (SetProperty(ref _popUp, value))
            {
                UpdateCanSave();
            }
        }
    }

    private void Setup()
    {
        _isSetup = true;

        var ringTone = ViewModel.ExtensionViewModel.Extension.Ringtone;
        var ringCadence = ViewModel.ExtensionViewModel.Extension.RingCadence;
        
       
        // KeyValuePair is a struct, so FirstOrDefault returns a pair with a null Key when nothing
        // matches, and that null Key is the not-found test.
        var localRingTone = RingTones.FirstOrDefault(r => r.Key == ringTone);
        if (localRingTone.Key == null)
        {
            // An unknown or missing ringtone falls back to the first active ringtone.
            localRingTone = RingTones.First();
        }
        
        _originalRingtone = localRingTone.Key;
        
        SelectedRingToneKV = localRingTone;
        // This is read back after the KV setter has copied the Key, so the original equals the
        // tone just selected.
        _originalSelectedRingTone = SelectedRingTone;
        
        // Label and its original both come from the view model's formatted button label for the
        // extension's display name.
        Label = _originalLabel = ViewModel.ButtonLabel.LineAppearanceButtonLabel(ViewModel.ExtensionViewModel.Extension.DisplayName);
        // A cadence that is not one of the offered options, including null, falls back to the
        // first option.
        var localCadence = RingCadences.FirstOrDefault(s => s.Equals(ringCadence)) ?? RingCadences[0];
      
        SelectedRingCadence = _originalSelectedRingCadence = localCadence;
        RingToneVolume = _originalRingToneVolume = ViewModel.ExtensionViewModel.Extension.RingVolume;
        Priority = _originalPriority = ViewModel.ExtensionViewModel.Extension.Priority;
        IHoldRecall = _originalIHoldRecall = ViewModel.ExtensionViewModel.Extension.IHoldRecallEnabled;
        UHoldRecall = _originalUHoldRecall = ViewModel.ExtensionViewModel.Extension.UHoldRecallEnabled;
        PopUp = _originalPopUp = ViewModel.ExtensionViewModel.Extension.ToastMessageEnabled;

        // Clearing the flag and then calling UpdateCanSave once settles CanSave to false, because
        // every property still equals its original at this point.
        _isSetup = false;
        UpdateCanSave();
    }

    public override async Task Save()
    {
        // Nothing is written when no field differs from its loaded value or when the label fails
        // the character check.
        if (!CanSave)
        {
            return;
        }

        // The extension info object is changed in place, so its fields already hold the new values
        // even if the update below fails.
        var local = ViewModel.ExtensionViewModel.Extension.ExtensionInfo;
        // A blank or whitespace label keeps the stored button label.
        local.ButtonLabel = string.IsNullOrWhiteSpace(Label) ? local.ButtonLabel : Label;
        local.Ringtone = SelectedRingTone;
        local.RingCadence = SelectedRingCadence;
        local.RingVolume = RingToneVolume;
        local.Priority = Priority;
        local.IHoldRecallEnabled = IHoldRecall;
        local.UHoldRecallEnabled = UHoldRecall;
        // Float is set to true on every save, whatever the fields here hold.
        local.ButtonBoardFloatEnabled = true;
        local.ToastMessageEnabled = PopUp;

        // On failure the error is logged through the view model, and ApplySettings is skipped.
        if (!await _extensionInfoCacheService.UpdateExtensionAsync(new List<ExtensionInfo> { ViewModel.ExtensionViewModel.Extension.ExtensionInfo }))
        {
            ViewModel.LogErrorSavingSettings();
            return;
        }

        ViewModel.ApplySettings();
    }

    private void UpdateCanSave()
    {
        // The _original fields are still being filled during Setup, so any comparison made here
        // would use partly loaded values.
        if (_isSetup)
        {
            return;
        }

        // The label counts as changed only when it is non-blank and differs from the label loaded
        // in Setup; every other field is compared with its value at Setup.
        var canSave =
            (!string.IsNullOrWhiteSpace(_label) && !_label.Equals(_originalLabel)) ||
            (SelectedRingTone != _originalSelectedRingTone ||
             SelectedRingCadence != _originalSelectedRingCadence ||
             RingToneVolume != _originalRingToneVolume ||
             Priority != _originalPriority ||
             IHoldRecall != _originalIHoldRecall ||
             UHoldRecall != _originalUHoldRecall ||
             PopUp != _originalPopUp);
        
        if (canSave != CanSave)
        {
            CanSave = canSave;
        }

        // A pending change can still be blocked by the label. For example, if only the volume
        // moved from 50 to 0, CanSave still ends false when the label holds a character that
        // IsAlphaNumericWhiteSpaceSpecialChars rejects.
        if (CanSave)
        {
            CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
        }
    }
}
