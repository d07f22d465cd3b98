/*
 * Extends ApplicationSettings with a numeric role ID read from and written to the roleID JSON key,
 * and adds a Duplicate that is typed to this class.
 */
using Newtonsoft.Json;

using C9Automation.BackEndApis.Domain.User;
using C9Automation.Tools;
using C9Automation.BackEnd;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class ApplicationSettingsV11: ApplicationSettings, IDuplicatable<ApplicationSettingsV11>
    {
        /// <summary>
        /// This is a non-nullable long, so a JSON body without roleID deserializes with RoleId set
        /// to 0.
        /// </summary>
        [JsonProperty("roleID")]
        public long RoleId { get; set; }

        /// <summary>
        /// Hides the base Duplicate with new. Through a base-typed reference the base method runs
        /// instead, and RoleId is not carried into the copy.
        /// </summary>
        public new ApplicationSettingsV11 Duplicate()
        {
            // Copies each base property by hand plus RoleId. Any property later added to
            // ApplicationSettings has to be listed here as well.
            return new ApplicationSettingsV11()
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
                RoleId = RoleId,
            };
        }
    }

}
