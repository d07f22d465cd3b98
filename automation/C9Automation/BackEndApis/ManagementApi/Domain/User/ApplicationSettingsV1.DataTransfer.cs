/*
 * Extends ApplicationSettings without adding any property. It supplies a Duplicate that returns
 * this derived type, so a caller holding an ApplicationSettingsV1 gets a copy typed as V1.
 */
using Newtonsoft.Json;

using C9Automation.BackEndApis.Domain.User;
using C9Automation.Tools;
using C9Automation.BackEnd;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class ApplicationSettingsV1: ApplicationSettings, IDuplicatable<ApplicationSettingsV1>
    {
        /// <summary>
        /// Declared with new, so it hides the base method rather than overriding it. Calling
        /// Duplicate through an ApplicationSettings reference runs the base version and returns a
        /// plain ApplicationSettings.
        /// </summary>
        public new ApplicationSettingsV1 Duplicate()
        {
            // Lists the base properties by hand. A property later added to ApplicationSettings
            // must be added here too, or the V1 copy leaves it at its default.
            return new ApplicationSettingsV1()
            {
                Role = Role?.Duplicate(),
                ApplicationType = ApplicationType?.Duplicate(),
                VoiceRecording = VoiceRecording,
                RecordingSettings = RecordingSettings?.Duplicate(),
                DialToneProduct = DialToneProduct?.Duplicate(),
                Transcription = Transcription,
                HootsEnabled = HootsEnabled,
                HootsPopupEnabled = HootsPopupEnabled,
                ClickToCallEnabled = ClickToCallEnabled,
                BroadcastEnabled = BroadcastEnabled,
                BroadCastIds = BroadCastIds?.Duplicate(),
                DynamicIntercomEnabled = DynamicIntercomEnabled,
                Privacy = Privacy?.Duplicate(),
                GlobalMute = GlobalMute,
                RememberDeviceOnHeldCalls = RememberDeviceOnHeldCalls,
                IntercomToneVolume = IntercomToneVolume,
                VoiceViaWebProxy = VoiceViaWebProxy,
                CustomFields = CustomFields?.Duplicate(),
                DialplanRegion = DialplanRegion?.Duplicate(),
                C9DialPlan = C9DialPlan?.Duplicate(),
                VisibleExternal = VisibleExternal,
                LimitAcceptingInvitations = LimitAcceptingInvitations,
                TwoMinutePlayback = TwoMinutePlayback,
                VdiCloudhubWarnings = VdiCloudhubWarnings,
                IntercomMute = IntercomMute,
                TcpMultiplexing = TcpMultiplexing,
            };
        }
    }

}
