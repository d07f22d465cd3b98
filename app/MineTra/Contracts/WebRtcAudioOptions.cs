/*
 * Audio option keys numbered from 1, each member one above the one before it, so a value depends
 * on its place in the list.
 */
namespace MineTra.Contracts
{
    public enum WebRtcAudioOptions
    {
        /// <summary>
        /// Starting at 1 leaves no key with value 0, and inserting a member anywhere shifts every
        /// later value.
        /// </summary>
        kAudioInDevice = 1,
        kAudioOutDevice,
        kAudioInDeviceGuid,
        kAudioOutDeviceGuid,
        kConferenceMode,

        kAcousticEchoCancellation,
        kAutoGainControl,
        kHighPassFilter,
        kNoiseSuppression,

        // AUDIO AGC OPTIONS
        kRxAgcDigitalCompGain,
        kRxAgcLimiter,
        kRxAgcTargetLeveldBFS,
        kRxAgcControl,

        /// <summary>
        /// Tx AGC keys 14 to 16 mirror Rx keys 10 to 12; only the Rx group has a control key, 13.
        /// </summary>
        kTxAgcDigitalCompGain,
        kTxAgcLimiter,
        kTxAgcTargetLeveldBFS,

        kTypingDetection,
        kDcsp,
        kAudioInputMute,
        kAudioSystemMicInputMute,
        kAudioSystemMicOutputMute,

        kSetAudioMonitor,

        kSetExperimentalAecDelayCorrection,

        // AUDIO DEVICE OPTIONS
        kC9LocalAudioDevice,

        kC9IntelligibilityEnhance,
        kC9NextGenerationAec,
        kC9DelayAgnosticAec,
        kC9ExperimentalNs,
        kC9OpusFec,

        kC9AudioBitrateControlMode,
        kC9AudioInitialBitrate,
        /// <summary>
        /// kExclusiveInput is 32 and kExclusiveOutput 33.
        /// </summary>
        kExclusiveInput,
        kExclusiveOutput,

        kEchoCancellerMobile,

        kC9PlayoutDeviceResync,

        kC9EchoCancellerConservativeNLP,
        kC9EchoCancellerReferenceAttenuationdB,
        kC9EnableAutoDeviceGainReduction,
        kC9EnableChAgc,
        kC9EnableAudioDelayDetection,
        kCloudHubSideToneVolumePcnt,
        kCloudInternalMic,

        kEnableAecModerateMode,
        /// <summary>
        /// Last key, with value 44 counted up from 1.
        /// </summary>
        kC9AecGeneration
    }
}
