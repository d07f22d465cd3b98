/*
 * Recording-on-demand contract: an enabled flag and a settable state, a toggle with a nullable
 * source plus its check, a global change hook, and the per-button option.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IRecordingOnDemandAware
    {
        bool RecordingOnDemandEnabled { get; }
        bool RecordingOnDemand { get; set; }

        bool CanToggleRecordingOnDemand();

        void ToggleRecording(ToggleRecordingFrom? source, bool fromCloudHub);

        void RecordingOnDemandGlobalChanged(bool recordingEnabled);

        ButtonRecordingOption ButtonRecordingOption { get; }
    }
}
