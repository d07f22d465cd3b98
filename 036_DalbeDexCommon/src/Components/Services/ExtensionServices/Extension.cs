/*
 * A bindable model of one phone extension: its number and names, divert and registration state,
 * and per-line audio and display settings. It is created either from an ExtensionInfo record,
 * whose reference it keeps and later writes back into through ToDto, or through GetExtension,
 * which copies a registered user extension or falls back to default line settings. Every property
 * setter goes through SetProperty, so bound views are notified only when a value actually changes.
 * Two instances count as equal when their Numbers match ignoring case.
 */
using DalbeDex.Common.Models;
using DrariRia.Dto;
using DrameNix.Common.Components.Extension;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Linq;


namespace DalbeDex.Common.Components.Services.ExtensionServices
{
    public class Extension : BindableBase, IExtension, ILineAttributes, IPbxButtonBoardItem
    {
        /// <summary>
        /// Set only by the ExtensionInfo constructor. When true it forces IsPrimary both when
        /// reading the record and again in ToDto, so a sole extension is always reported as
        /// primary. Instances made by the parameterless constructor leave it false.
        /// </summary>
        private readonly bool               _isOnlyExtension;
        private          string _divertTarget;
        private          bool   _isDiverted;
        private          bool   _isDivertible;
        private          bool   _isDiverting;
        private          bool   _isMessageWaiting;
        private          bool _isOutboundChannel;
        private          bool   _isRegistered;
        private          int    _line;
        private          bool   _isDivertibleByYou;
        private          string _number;
        private          string _displayName;
        private          bool   _isVoiceMail;
        private          string _pilotNumber;
        private          bool   _isPrimary;
        private          int    _volume;
        private          int    _ringVolume;
        private          string _ringCadence;
        private          string _ringtone;
        private          bool   _priority;
        private          bool   _iHoldRecallEnabled;
        private          bool   _uHoldRecallEnabled;
        private          bool   _toastMessageEnabled;
        private          bool   _buttonBoardFloatEnabled;
        private          string _buttonLabel;
        private          int    _firmLineId;
        private          string _firmDisplayName;
        private          bool   _allowFloat;
        /// <summary>
        /// Upper bound for volume values; the Volume and RingVolume setters do not check values
        /// against it themselves.
        /// </summary>
        public const     int MaxVolume = 100;

        /// <summary>
        /// Used by GetExtension's object initializers. Instances made this way have no
        /// ExtensionInfo, NumberOfAppearance stays 0 and _isOnlyExtension stays false.
        /// </summary>
        public Extension ()
        {
        }

        // Creates an Extension object for an Extension number, copied from the user's registered extension when there is one, otherwise with default settings
        public static Extension GetExtension (string extensionNumber, IExtensionService extensionService, ILineAttributeService lineAttributeService)
        {
            // ToList takes a snapshot of the user extensions before searching. The first
            // registered entry whose Number equals the requested one by exact, case-sensitive
            // string comparison wins, and unregistered entries with the same number are skipped.
            var matchingExtension = extensionService.UserExtensions.ToList()
                                                    .FirstOrDefault(e => e.IsRegistered && e.Number == extensionNumber);

            if (matchingExtension != null)
            {
                // Copies the match's settings and identity into a fresh object rather than
                // returning the match itself. The divert target, IsDiverted, IsDiverting,
                // IsRegistered, Line and IsMessageWaiting are not copied and keep their defaults
                // of null, false or 0.
                return new Extension
                {
                    IsVoiceMail = matchingExtension.IsVoiceMail,
                    IsPrimary = matchingExtension.IsPrimary,
                    IsOutboundChannel = matchingExtension.IsOutboundChannel,
                    IsDivertibleByYou = matchingExtension.IsDivertibleByYou,
                    IsDivertible = matchingExtension.IsDivertible,
                    PilotNumber = matchingExtension.PilotNumber,
                    Priority = matchingExtension.Priority,
                    Number = matchingExtension.Number,
                    ButtonLabel = matchingExtension.ButtonLabel,
                    DisplayName = matchingExtension.DisplayName,
                    Volume = matchingExtension.Volume,
                    RingVolume = matchingExtension.RingVolume,
                    RingCadence = matchingExtension.RingCadence,
                    Ringtone = matchingExtension.Ringtone,
                    IHoldRecallEnabled = matchingExtension.IHoldRecallEnabled,
                    UHoldRecallEnabled = matchingExtension.UHoldRecallEnabled,
                    ToastMessageEnabled = matchingExtension.ToastMessageEnabled,
                    ButtonBoardFloatEnabled = matchingExtension.ButtonBoardFloatEnabled,
                    FirmLineId = matchingExtension.FirmLineId,
                    FirmDisplayName = matchingExtension.FirmDisplayName,
                    AllowFloat = matchingExtension.AllowFloat
                };
            }

            // With no registered match, only the number and the audio, priority, recall, toast and
            // float settings are set, taken from lineAttributeService.DefaultSettings. DisplayName
            // stays null, so Name falls back to the number, and AllowFloat is forced to true.
            return new Extension
            {
                Number = extensionNumber,
                Volume = lineAttributeService.DefaultSettings.Volume,
                RingVolume = lineAttributeService.DefaultSettings.RingVolume,
                RingCadence = lineAttributeService.DefaultSettings.RingCadence,
                Ringtone = lineAttributeService.DefaultSettings.Ringtone,
                Priority = lineAttributeService.DefaultSettings.Priority,
                IHoldRecallEnabled = lineAttributeService.DefaultSettings.IHoldRecallEnabled,
                UHoldRecallEnabled = lineAttributeService.DefaultSettings.UHoldRecallEnabled,
                ToastMessageEnabled = lineAttributeService.DefaultSettings.ToastMessageEnabled,
                ButtonBoardFloatEnabled = lineAttributeService.DefaultSettings.ButtonBoardFloatEnabled,
                AllowFloat = true
            };
        }

        /// <summary>
        /// Keeps the ExtensionInfo reference so ToDto can write edits back into the same record.
        /// Nullable flags missing from the record become false, except AllowFloat, which becomes
        /// true.
        /// </summary>
        public Extension (ExtensionInfo extensionInfo, bool isOnlyExtension)
        {
            ExtensionInfo = extensionInfo;
            _isOnlyExtension = isOnlyExtension;
            // Populate properties from ExtensionInfo
            IsVoiceMail = ExtensionInfo.IsVoicemailEnabled ?? false;
            // For example, a record with IsPrimary null, passed with isOnlyExtension true, yields
            // IsPrimary true.
            IsPrimary = (ExtensionInfo.IsPrimary ?? false) || _isOnlyExtension;
            // Writes the backing field directly, so no PropertyChanged is raised for
            // IsOutboundChannel here; _divertTarget below is set the same way.
            _isOutboundChannel = ExtensionInfo.IsOutboundChannel ?? false;
            IsDivertibleByYou = ExtensionInfo.Divert ?? false;
            _divertTarget = ExtensionInfo.DivertTarget;
            // Divert state is not taken from the record; IsDiverted and IsDiverting both start
            // false.
            IsDiverted = false;
            // Divertible means a divert target is present: a null or empty target gives false, and
            // any other string gives true. This is derived only here, so setting DivertTarget
            // later does not update IsDivertible.
            IsDivertible = !string.IsNullOrEmpty(_divertTarget);
            IsDiverting = false;
            PilotNumber = ExtensionInfo.PilotNumber;
            Priority = ExtensionInfo.Priority ?? false;
            Number = ExtensionInfo.Extension;
            ButtonLabel = ExtensionInfo.ButtonLabel;
            DisplayName = ExtensionInfo.DisplayName;
            Volume = ExtensionInfo.Volume;
            RingVolume = ExtensionInfo.RingVolume;
            RingCadence = ExtensionInfo.RingCadence;
            Ringtone = ExtensionInfo.Ringtone;
            IHoldRecallEnabled = ExtensionInfo.IHoldRecallEnabled ?? false;
            UHoldRecallEnabled = ExtensionInfo.UHoldRecallEnabled ?? false;
            ToastMessageEnabled = ExtensionInfo.ToastMessageEnabled ?? false;
            // Always enabled for record-based instances, whatever the record holds, and ToDto does
            // not write it back.
            ButtonBoardFloatEnabled = true;
            // NumberOfAppearance has no setter, so this constructor is the only place it gets a
            // value.
            NumberOfAppearance = ExtensionInfo.NumberOfAppearance;
            FirmLineId = (int) ExtensionInfo.FirmLineId;
            FirmDisplayName = ExtensionInfo.FirmDisplayName;
            AllowFloat = ExtensionInfo.AllowFloat ?? true; 
        }

        /// <summary>
        /// Writes the current property values into the same ExtensionInfo object received at
        /// construction and returns it, so any other holder of that record sees the changes.
        /// ButtonBoardFloatEnabled, FirmLineId, NumberOfAppearance and the runtime state
        /// (IsDiverted, IsDiverting, IsDivertible, IsRegistered, Line, IsMessageWaiting) are not
        /// written.
        /// </summary>
        public ExtensionInfo ToDto ()
        {
            ExtensionInfo.IsVoicemailEnabled = IsVoiceMail;
            // Reapplies the sole-extension rule, so the record says primary even if IsPrimary was
            // set to false after construction.
            ExtensionInfo.IsPrimary = IsPrimary || _isOnlyExtension;
            ExtensionInfo.IsOutboundChannel = _isOutboundChannel;
            ExtensionInfo.Divert = IsDivertibleByYou;
            ExtensionInfo.DivertTarget = _divertTarget;
            ExtensionInfo.PilotNumber = PilotNumber;
            ExtensionInfo.Priority = Priority;
            ExtensionInfo.Extension = Number;
            ExtensionInfo.ButtonLabel = ButtonLabel;
            ExtensionInfo.DisplayName = DisplayName;
            ExtensionInfo.Volume = Volume;
            ExtensionInfo.RingVolume = RingVolume;
            ExtensionInfo.RingCadence = RingCadence;
            ExtensionInfo.Ringtone = Ringtone;
            ExtensionInfo.IHoldRecallEnabled = IHoldRecallEnabled;
            ExtensionInfo.UHoldRecallEnabled = UHoldRecallEnabled;
            ExtensionInfo.ToastMessageEnabled = ToastMessageEnabled;
            ExtensionInfo.FirmDisplayName = FirmDisplayName;
            ExtensionInfo.AllowFloat = AllowFloat;

            return ExtensionInfo;
        }

        public ExtensionInfo ExtensionInfo { get; }

        #region Extension Settings

        /// <summary>
        /// Each settings property stores into its backing field through SetProperty, which raises
        /// PropertyChanged only when the new value differs from the stored one.
        /// </summary>
        public bool ButtonBoardFloatEnabled
        {
            get => _buttonBoardFloatEnabled;
            set => SetProperty(ref _buttonBoardFloatEnabled, value);
        }

        public bool ToastMessageEnabled
        {
            get => _toastMessageEnabled;
            set => SetProperty(ref _toastMessageEnabled, value);
        }

        public int Volume
        {
            get => _volume;
            set => SetProperty(ref _volume, value);
        }

        public int RingVolume
        {
            get => _ringVolume;
            set => SetProperty(ref _ringVolume, value);
        }

        public string RingCadence
        {
            get => _ringCadence;
            set => SetProperty(ref _ringCadence, value);
        }

        public bool AllowFloat
        {
            get => _allowFloat;
            set => SetProperty(ref _allowFloat, value);
        }

        public string Ringtone
        {
            get => _ringtone;
            set => SetProperty(ref _ringtone, value);
        }

        public bool Priority
        {
            get => _priority;
            set => SetProperty(ref _priority, value);
        }

        public bool IHoldRecallEnabled
        {
            get => _iHoldRecallEnabled;
            set => SetProperty(ref _iHoldRecallEnabled, value);
        }

        public bool UHoldRecallEnabled
        {
            get => _uHoldRecallEnabled;
            set => SetProperty(ref _uHoldRecallEnabled, value);
        }

        #endregion

        #region IExtension

        public string Number
        {
            get => _number;
            set => SetProperty(ref _number, value);
        }

        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        public string ButtonLabel
        {
            get => _buttonLabel;
            set => SetProperty(ref _buttonLabel, value);
        }

        public int NumberOfAppearance { get; }

        /// <summary>
        /// Neither creation path assigns Line, so it stays 0 until set from outside.
        /// </summary>
        public int Line
        {
            get => _line;
            set => SetProperty(ref _line, value);
        }

        public bool IsOutboundChannel
        {
            get => _isOutboundChannel;
            set => SetProperty(ref _isOutboundChannel, value);
        }

        public bool IsRegistered
        {
            get => _isRegistered;
            set => SetProperty(ref _isRegistered, value);
        }

        public bool IsVoiceMail
        {
            get => _isVoiceMail;
            set => SetProperty(ref _isVoiceMail, value);
        }

        public string PilotNumber
        {
            get => _pilotNumber;
            set => SetProperty(ref _pilotNumber, value);
        }

        public bool IsMessageWaiting
        {
            get => _isMessageWaiting;
            set => SetProperty(ref _isMessageWaiting, value);
        }

        public bool IsPrimary
        {
            get => _isPrimary;
            set => SetProperty(ref _isPrimary, value);
        }

        public bool IsDiverting
        {
            get => _isDiverting;
            set => SetProperty(ref _isDiverting, value);
        }

        public bool IsDiverted
        {
            get => _isDiverted;
            set => SetProperty(ref _isDiverted, value);
        }

        public bool IsDivertibleByYou
        {
            get => _isDivertibleByYou;
            set => SetProperty(ref _isDivertibleByYou, value);
        }

        /// <summary>
        /// Changing the target here leaves IsDivertible as it was; the two values are set
        /// independently.
        /// </summary>
        public string DivertTarget
        {
            get => _divertTarget;
            set => SetProperty(ref _divertTarget, value);
        }

        public bool IsDivertible
        {
            get => _isDivertible;
            set => SetProperty(ref _isDivertible, value);
        }

        public int FirmLineId
        {
            get => _firmLineId;
            set => SetProperty(ref _firmLineId, value);
        }

        public string FirmDisplayName
        {
            get => _firmDisplayName;
            set => SetProperty(ref _firmDisplayName, value);
        }

        #endregion

        #region ILineAttributes

        public string Key => Number;
        /// <summary>
        /// Falls back to the number when there is no display name; for example, DisplayName "" with
        /// Number "201" gives "201".
        /// </summary>
        public string Name => !string.IsNullOrEmpty(DisplayName) ? DisplayName : Number;

        #endregion

        #region Button Board Properties
        public bool IsMatchingPhoneNumber (string number)
        {
            return false;
        }
        #endregion
        /// <summary>
        /// Compares only Number, ignoring case under invariant-culture rules, so extensions "abc"
        /// and "ABC" are equal; every other property is ignored.
        /// </summary>
        public override bool Equals (object obj)
        {
            return obj is Extension extension && string.Equals(extension.Number, Number, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Needs a non-null Number, since the hash is taken from it directly.
        /// </summary>
        public override int GetHashCode ()
        {
            return Number.GetHashCode();
        }
    }
}
