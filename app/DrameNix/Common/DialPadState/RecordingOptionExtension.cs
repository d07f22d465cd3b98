/*
 * Converts a server recording option into the option a dial pad button uses, falling back to the
 * user's cached general voice recording preference for values it does not map.
 */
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
                // The four named options map one to one, without reading the preference service.
                case RecordingOption.RecordingOn:
                    return ButtonRecordingOption.On;
                case RecordingOption.RecordingOff:
                    return ButtonRecordingOption.Off;
                case RecordingOption.InitiallyOn:
                    return ButtonRecordingOption.InitiallyOn;
                case RecordingOption.InitiallyOff:
                    return ButtonRecordingOption.InitiallyOff;
                default:
                    // Only this path dereferences the service, so a null service throws only for
                    // unmapped options; a true preference gives On, false gives Off.
                    return userPreferenceCacheService.General.VoiceRecording
                        ? ButtonRecordingOption.On
                        : ButtonRecordingOption.Off;
            }
        }
    }
}
