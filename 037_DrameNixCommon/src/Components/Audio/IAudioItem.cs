/*
 * Describes one audio slot, such as the microphone or a handset, as a bindable object. It holds
 * the Windows input and output adapters behind the slot, the AudioDeviceTarget it serves, its
 * failure and usability state, its levels, its per-call-kind default flags, and its boost and
 * noise-reduction settings. Two commands let a view report edits to boost and to noise reduction.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using MineTra.Contracts;

namespace DrameNix.Common.Components.Audio
{
    public interface IAudioItem : INotifyPropertyChanged
    {
        string Header { get; set; }
        bool AllowSetDefault { get; set; }
        bool AllowDefaultClickToCall { get; }
        bool AllowCloudDialTone { get; }
        bool HasInputDeviceFailure { get; set; }
        bool HasOutputDeviceFailure { get; set; }
        /// <summary>
        /// IsUsable can be set directly or recomputed by SetIsUsable, which takes no arguments.
        /// </summary>
        DeviceUsableMode IsUsable { get; set; }
        void SetIsUsable();
        bool IsUsed { get; set; }

        WindowAudioDeviceAdapter Input { get; set; }
        WindowAudioDeviceAdapter Output { get; set; }

        AudioDeviceTarget DeviceDestination { get; set; }

        WebRtcEngine DeviceType { get; }

        WebRtcEngineDevice EngineDeviceType { get; }

        WebRtcEngineDevice InputEngineDeviceType { get; }

        int MicLevel { get; set; }
        int OutputLevel { get; set; }
        int InputLevel { get; set; }

        /// <summary>
        /// Seven default flags, one for each call kind; each is a plain settable boolean.
        /// </summary>
        bool IsShoutDownDefault { get; set; }
        bool IsRingDownDefault { get; set; }
        bool IsIntercomDefault { get; set; }
        bool IsClickToCallDefault { get; set; }
        bool IsCloudDialToneDefault { get; set; }
        bool IsTvAudioDefault { get; set; }
        bool IsHootDefault { get; set; }

        bool AllowBoost { get; set; }
        int BoostLevel { get; set; }

        NoiseReductionLevel NoiseReductionLevel { get; set; }
        bool DisableNoiseReduction { get; set; }

        ICommand AudioBoostChangedCommand { get; }
        ICommand NoiseReductionLevelChangedCommand { get; }
        void UpdateInputOutputLevel();
        bool IsSameDevice(IAudioItem audioItem);
        void UpdateTempDisable();
        List<NoiseReductionLevel> NoiseReductionSettings { get; }
        /// <summary>
        /// Takes a NoiseReductionLevel, such as the value IAudioProfile.GetNoiseReductionLevel
        /// returns for a target.
        /// </summary>
        void SetNoiseReductionLevel(NoiseReductionLevel getNoiseReductionLevel);
    }
}
