using DrameNix.Common.DialPadState;

namespace DrameNix.Common
{
    /// <summary>
    /// Recording on demand settings for the user
    /// </summary>
    public interface IRecordingOnDemandService
    {
        /// <summary>
        /// Whether recording on demand is enabled
        /// </summary>
        bool RecordingOnDemandEnabled { get; }

        /// <summary>
        /// Whether recording on demand is on by default
        /// </summary>
        bool RecordingOnDemandDefaultOn { get; }

        /// <summary>
        /// Whether recording on demand is enabled for the given button
        /// </summary>
        /// <param name="button"></param>
        bool RecordingOnDemandEnabledForButton(IRecordingOnDemandAware button);

        /// <summary>
        /// Whether recording on demand is on by default for the given button
        /// </summary>
        /// <param name="button"></param>
        bool RecordingOnDemandDefaultOnForButton(IRecordingOnDemandAware button);

        /// <summary>
        /// Whether the global recording on demand toggle is enabled
        /// </summary>
        bool RecordingOnDemandGlobalToggleEnabled { get; set; }
    }
}
