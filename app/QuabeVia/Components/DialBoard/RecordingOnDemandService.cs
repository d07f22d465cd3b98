/*
 * Answers whether recording on demand applies globally and per button by combining cached general
 * preferences with each button's own recording option, and holds a bindable global toggle flag.
 */
using DrameNix.Common;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using Prism.Mvvm;

namespace QuabeVia.Components.DialBoard
{
    public class RecordingOnDemandService : BindableBase, IRecordingOnDemandService
    {
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        private bool _recordingOnDemandGlobalToggleEnabled;

        public RecordingOnDemandService(IUserPreferenceCacheService userPreferenceCacheService)
        {
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        /// <summary>
        /// Needs voice recording on and an on-demand option that is not AlwaysOn; either one alone does
        /// nothing.
        /// </summary>
        public bool RecordingOnDemandEnabled => _userPreferenceCacheService.General.VoiceRecording &&
                                                _userPreferenceCacheService.General.RecordingOnDemandOption != RecordingOptions.AlwaysOn;

        /// <summary>
        /// Reads only the option, so it can be true while RecordingOnDemandEnabled is false because
        /// voice recording is off.
        /// </summary>
        public bool RecordingOnDemandDefaultOn => _userPreferenceCacheService.General.RecordingOnDemandOption == RecordingOptions.InitiallyOn;

        public bool RecordingOnDemandEnabledForButton(IRecordingOnDemandAware button)
        {
            // Buttons with any other recording option are excluded even when the global setting
            // allows on-demand recording.
            return RecordingOnDemandEnabled && (button.ButtonRecordingOption == ButtonRecordingOption.InitiallyOff 
                                                || button.ButtonRecordingOption == ButtonRecordingOption.InitiallyOn);
        }

        public bool RecordingOnDemandDefaultOnForButton(IRecordingOnDemandAware button)
        {
            // Example: voice recording on, a global option other than AlwaysOn, and a button set
            // to InitiallyOn gives true; the global default does not override the button.
            return RecordingOnDemandEnabled && button.ButtonRecordingOption == ButtonRecordingOption.InitiallyOn;
        }


        // This allows the Global Recording indicator to be disabled but still use the existing object.
        public bool RecordingOnDemandGlobalToggleEnabled
        {
            get => _recordingOnDemandGlobalToggleEnabled;
            // SetProperty raises PropertyChanged only when the value actually changes.
            set => SetProperty(ref _recordingOnDemandGlobalToggleEnabled, value);
        }
    }
}
