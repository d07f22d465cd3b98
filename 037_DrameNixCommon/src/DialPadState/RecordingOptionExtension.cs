using DrariRia.Dto;
using DrameNix.Common.Components.UserPreferences;

namespace DrameNix.Common.DialPadState
{
    public static class RecordingOptionExtension
    {
        /// <summary>
        /// Maps the server recording option to the button option; any other value falls back to the
        /// user's general voice recording preference.
        /// </summary>
        public static ButtonRecordingOption ToButtonRecordingOption(
            this RecordingOption recordingOption,
            IUserPreferenceCacheService userPreferenceCacheService)
        {
            switch (recordingOption)
            {
                case RecordingOption.On:
                    return ButtonRecordingOption.Yes;
                case RecordingOption.Off:
                    return ButtonRecordingOption.No;
                case RecordingOption.On_demand:
                    return ButtonRecordingOption.RecordingOnDemand;
                case RecordingOption.Mandatory:
                    return ButtonRecordingOption.Mandatory;
                default:
                    return userPreferenceCacheService.General.VoiceRecording
                        ? ButtonRecordingOption.Yes
                        : ButtonRecordingOption.No;
            }
        }
    }
}
