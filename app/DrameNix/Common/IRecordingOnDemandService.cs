/*
 * Exposes recording-on-demand flags, both globally and per IRecordingOnDemandAware button; only
 * the global toggle is settable.
 */
using DrameNix.Common.DialPadState;

namespace DrameNix.Common{
    public interface IRecordingOnDemandService{
        bool RecordingOnDemandEnabled { get; }

        bool RecordingOnDemandDefaultOn { get; }

        bool RecordingOnDemandEnabledForButton(IRecordingOnDemandAware button);

        bool RecordingOnDemandDefaultOnForButton(IRecordingOnDemandAware button);

        bool RecordingOnDemandGlobalToggleEnabled { get; set; }
    }
}
