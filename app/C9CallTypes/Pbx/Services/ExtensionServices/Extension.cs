/*
 * Wraps one PBX line's settings as a bindable object. It is built either from an ExtensionInfo
 * DTO, or through GetExtension as a detached copy of a registered user extension, or as a new
 * object filled from default line settings. Each settable property stores its value through
 * Prism's SetProperty, so bindings hear only real changes. ToDto writes the current values back
 * into the same DTO object the constructor received and returns it, so it needs an instance built
 * by the DTO constructor. Identity is the extension number, compared without regard to case.
 */
using System.Linq;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using DrariRia.Dto;
using DrameNix.Common.Components.Extension;

namespace C9CallTypes.Pbx.Services.ExtensionServices
{
    /// <summary>
    /// Implements both IExtension and ILineAttributes, so one object carries line identity (number,
    /// names, divert and voicemail flags) and per-line audio and notification settings.
    /// </summary>
    public class Extension : Prism.Mvvm.BindableBase, IExtension, ILineAttributes
    {
        public const int MaxVolume = 100;

        /// <summary>
        /// Set only by the DTO constructor. When true, the extension is treated as primary both on
        /// load and in ToDto, whatever the DTO says.
        /// </summary>
        private readonly bool _isOnlyExtension;
        private string _divertTarget;
        private bool _isDiverted;
        private bool _isDivertible;
        private bool _isDiverting;
        private bool _isMessageWaiting;
        private bool _isOutboundChannel;
        private bool _isRegistered;
        private int _line;
        private bool _isDivertibleByYou;
        private string _number;
        private string _displayName;
        private bool _isVoiceMail;
        private string _pilotNumber;
        private bool _isPrimary;
        private int _volume;
        private int _ringVolume;
        private string _ringCadence;
        private string _ringtone;
        private bool _priority;
        private bool _iHoldRecallEnabled;
        private bool _uHoldRecallEnabled;
        private bool _toastMessageEnabled;
        private bool _buttonBoardFloatEnabled;
        private string _buttonLabel;
        private int _firmLineId;
        private string _firmDisplayName;
        private bool _allowFloat;

        public Extension() { }

        /// <summary>
        /// Snapshots UserExtensions with ToList, then takes the first entry that is registered and
        /// whose Number equals extensionNumber under ordinal, case-sensitive string comparison.
        /// </summary>
        public static Extension GetExtension(string extensionNumber, IExtensionService extensionService, ILineAttributeService lineAttributeService)
        {
            var extension =
                extensionService.UserExtensions.ToList().FirstOrDefault(
                    e => e.IsRegistered && e.Number == extensionNumber);
            // A match is copied field by field into a new Extension that has no ExtensionInfo.
            // Divert target, registration, line, message-waiting state and appearance count are
            // not copied and start at their defaults.
            if (extension != null)
            {
                return new Extension
                {
                    IsVoiceMail = extension.IsVoiceMail,
                    IsPrimary = extension.IsPrimary,
                    IsOutboundChannel = extension.IsOutboundChannel,
                    IsDivertibleByYou = extension.IsDivertibleByYou,
                    IsDivertible = extension.IsDivertible,
                    PilotNumber = extension.PilotNumber,
                    Priority = extension.Priority,
                    Number = extension.Number,
                    ButtonLabel = extension.ButtonLabel,
                    DisplayName = extension.DisplayName,
                    Volume = extension.Volume,
                    RingVolume = extension.RingVolume,
                    RingCadence = extension.RingCadence,
                    Ringtone = extension.Ringtone,
                    IHoldRecallEnabled = extension.IHoldRecallEnabled,
                    UHoldRecallEnabled = extension.UHoldRecallEnabled,
                    ToastMessageEnabled = extension.ToastMessageEnabled,
                    ButtonBoardFloatEnabled = extension.ButtonBoardFloatEnabled,
                    FirmLineId = extension.FirmLineId,
                    FirmDisplayName = extension.FirmDisplayName,
                    AllowFloat = extension.AllowFloat
                };
            }
            // With no registered match, only the number comes from the caller. Audio, priority,
            // hold-recall, toast and float settings come from DefaultSettings, and AllowFloat is
            // forced true. Flags such as IsPrimary and IsVoiceMail stay false.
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
        /// Loads every displayed value from the DTO. Nullable flags become false when absent,
        /// except AllowFloat, which becomes true.
        /// </summary>
        public Extension(ExtensionInfo extensionInfo, bool isOnlyExtension)
        {
            ExtensionInfo = extensionInfo;
            _isOnlyExtension = isOnlyExtension;
            IsVoiceMail = ExtensionInfo.IsVoicemailEnabled.GetValueOrDefault();
            // An extension flagged as the only one is primary even if the DTO marks it otherwise
            // or leaves the flag null.
            IsPrimary = ExtensionInfo.IsPrimary.GetValueOrDefault() || _isOnlyExtension;
            // The backing field is written directly, so no change notice is raised for this value
            // during construction.
            _isOutboundChannel = ExtensionInfo.IsOutboundChannel.GetValueOrDefault();
            IsDivertibleByYou = ExtensionInfo.Divert.GetValueOrDefault();
            _divertTarget = ExtensionInfo.DivertTarget;
            // Divert progress is runtime state, so it starts cleared rather than coming from the
            // DTO.
            IsDiverted = false;
            // Divertible means a divert target is present, so a null or empty target gives false.
            // The DivertTarget setter does not recompute this flag, so after construction the two
            // are set separately.
            IsDivertible = !string.IsNullOrEmpty(_divertTarget);
            IsDiverting = false;
            PilotNumber = ExtensionInfo.PilotNumber;
            Priority = ExtensionInfo.Priority.GetValueOrDefault();
            Number = ExtensionInfo.Extension;
            ButtonLabel = ExtensionInfo.ButtonLabel;
            DisplayName = ExtensionInfo.DisplayName;
            Volume = ExtensionInfo.Volume;
            RingVolume = ExtensionInfo.RingVolume;
            RingCadence = ExtensionInfo.RingCadence;
            Ringtone = ExtensionInfo.Ringtone;
            IHoldRecallEnabled = ExtensionInfo.IHoldRecallEnabled.GetValueOrDefault();
            UHoldRecallEnabled = ExtensionInfo.UHoldRecallEnabled.GetValueOrDefault();
            ToastMessageEnabled = ExtensionInfo.ToastMessageEnabled.GetValueOrDefault();
            // Float on the button board is switched on for every DTO-built extension. The DTO is
            // not consulted here, and ToDto does not write this value back.
            ButtonBoardFloatEnabled = true;
            NumberOfAppearance = ExtensionInfo.NumberOfAppearance;
            FirmLineId = (int)ExtensionInfo.FirmLineId;
            FirmDisplayName = ExtensionInfo.FirmDisplayName;
            // An absent AllowFloat defaults to true, unlike the other nullable flags, which
            // default to false.
            AllowFloat = ExtensionInfo.AllowFloat.GetValueOrDefault(true);
        }

        /// <summary>
        /// Copies the current values into the ExtensionInfo held since construction and returns
        /// that same object, so the DTO is changed in place. FirmLineId, NumberOfAppearance and
        /// ButtonBoardFloatEnabled are not written and keep whatever the DTO already holds.
        /// </summary>
        public ExtensionInfo ToDto()
        {
            ExtensionInfo.IsVoicemailEnabled = IsVoiceMail;
            // Re-applies the only-extension rule, so the sole extension is still saved as primary
            // even if IsPrimary was cleared.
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

        /// <summary>
        /// Set only by the DTO constructor. It is null for instances made with the parameterless
        /// constructor, including those returned by GetExtension.
        /// </summary>
        public ExtensionInfo ExtensionInfo { get; }

        /// <summary>
        /// Like every settable property in this class, the setter goes through
        /// BindableBase.SetProperty, which stores the value and raises PropertyChanged only when it
        /// differs from the current one.
        /// </summary>
        public bool ButtonBoardFloatEnabled
        {
            get
            {
                return _buttonBoardFloatEnabled;
            }
            set
            {
                SetProperty(ref _buttonBoardFloatEnabled, value);
            }
        }

        public bool ToastMessageEnabled
        {
            get
            {
                return _toastMessageEnabled;
            }
            set
            {
                SetProperty(ref _toastMessageEnabled, value);
            }
        }

        public int Volume
        {
            get
            {
                return _volume;
            }
            set
            {
                SetProperty(ref _volume, value);
            }
        }

        public int RingVolume
        {
            get
            {
                return _ringVolume;
            }
            set
            {
                SetProperty(ref _ringVolume, value);
            }
        }

        public string RingCadence
        {
            get
            {
                return _ringCadence;
            }
            set
            {
                SetProperty(ref _ringCadence, value);
            }
        }

        public bool AllowFloat
        {
            get
            {
                return _allowFloat;
            }
            set
            {
                SetProperty(ref _allowFloat, value);
            }
        }

        public string Ringtone
        {
            get
            {
                return _ringtone;
            }
            set
            {
                SetProperty(ref _ringtone, value);
            }
        }

        public bool Priority
        {
            get
            {
                return _priority;
            }
            set
            {
                SetProperty(ref _priority, value);
            }
        }

        public bool IHoldRecallEnabled
        {
            get
            {
                return _iHoldRecallEnabled;
            }
            set
            {
                SetProperty(ref _iHoldRecallEnabled, value);
            }
        }

        public bool UHoldRecallEnabled
        {
            get
            {
                return _uHoldRecallEnabled;
            }
            set
            {
                SetProperty(ref _uHoldRecallEnabled, value);
            }
        }

        public string Number
        {
            get
            {
                return _number;
            }
            set
            {
                SetProperty(ref _number, value);
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                SetProperty(ref _displayName, value);
            }
        }

        public string ButtonLabel
        {
            get { return _buttonLabel; }
            set { SetProperty(ref _buttonLabel, value); }
        }

        /// <summary>
        /// Get-only and set only from the DTO, so it is 0 for extensions built any other way.
        /// </summary>
        public int NumberOfAppearance { get; }

        public int Line
        {
            get
            {
                return _line;
            }
            set
            {
                SetProperty(ref _line, value);
            }
        }

        public bool IsOutboundChannel
        {
            get
            {
                return _isOutboundChannel;
            }
            set
            {
                SetProperty(ref _isOutboundChannel, value);
            }
        }

        public bool IsRegistered
        {
            get
            {
                return _isRegistered;
            }
            set
            {
                SetProperty(ref _isRegistered, value);
            }
        }

        public bool IsVoiceMail
        {
            get
            {
                return _isVoiceMail;
            }
            set
            {
                SetProperty(ref _isVoiceMail, value);
            }
        }

        public string PilotNumber
        {
            get
            {
                return _pilotNumber;
            }
            set
            {
                SetProperty(ref _pilotNumber, value);
            }
        }

        public bool IsMessageWaiting
        {
            get
            {
                return _isMessageWaiting;
            }
            set
            {
                SetProperty(ref _isMessageWaiting, value);
            }
        }

        public bool IsPrimary
        {
            get
            {
                return _isPrimary;
            }
            set
            {
                SetProperty(ref _isPrimary, value);
            }
        }

        public bool IsDiverting
        {
            get
            {
                return _isDiverting;
            }
            set
            {
                SetProperty(ref _isDiverting, value);
            }
        }

        public bool IsDiverted
        {
            get
            {
                return _isDiverted;
            }
            set
            {
                SetProperty(ref _isDiverted, value);
            }
        }

        public bool IsDivertibleByYou
        {
            get
            {
                return _isDivertibleByYou;
            }
            set
            {
                SetProperty(ref _isDivertibleByYou, value);
            }
        }

        /// <summary>
        /// Uses the same field the constructor loads from the DTO and ToDto saves back, so a change
        /// made here reaches the DTO on the next ToDto call.
        /// </summary>
        public string DivertTarget
        {
            get
            {
                return _divertTarget;
            }
            set
            {
                SetProperty(ref _divertTarget, value);
            }
        }

        public bool IsDivertible
        {
            get
            {
                return _isDivertible;
            }
            set
            {
                SetProperty(ref _isDivertible, value);
            }
        }

        public int FirmLineId
        {
            get { return _firmLineId; }
            set { SetProperty(ref _firmLineId, value); }
        }

        public string FirmDisplayName
        {
            get { return _firmDisplayName; }
            set { SetProperty(ref _firmDisplayName, value); }
        }

        /// <summary>
        /// The key is the extension number, the same identity Equals uses.
        /// </summary>
        public string Key
        {
            get { return Number; }
        }

        /// <summary>
        /// Falls back to the number when the display name is null or empty. For example, with
        /// DisplayName "" and Number "201", Name is "201".
        /// </summary>
        public string Name
        {
            get { return string.IsNullOrEmpty(DisplayName) ? Number : DisplayName; }
        }

        public bool IsMatchingPhoneNumber(string number)
        {
            return false;
        }

        /// <summary>
        /// Two extensions are equal when their numbers match ignoring case under the invariant
        /// culture. Null, or any object that is not an Extension, compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var extension = obj as Extension;
            return extension != null && string.Equals(extension.Number, Number, System.StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// The hash is taken from Number alone.
        /// </summary>
        public override int GetHashCode()
        {
            return Number.GetHashCode();
        }
    }
}
