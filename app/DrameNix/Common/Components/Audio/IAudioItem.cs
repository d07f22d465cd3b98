/*
 * One selectable audio endpoint, such as the microphone or a handset: it pairs an input and an
 * output adapter with a device destination, levels, per-call-type default flags, boost and
 * noise-reduction settings, and raises change notifications for binding.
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
        /// DeviceUsableMode has only two distinct values; UsableNow, NoUsableDevice and TempDisable
        /// alias them, so TempDisable compares equal to NotUsable.
        /// </summary>
        DeviceUsableMode IsUsable { get; set; }
        void SetIsUsable();
        bool IsUsed { get; set; }

        IWindowAudioDeviceAdapter Input { get; set; }
        IWindowAudioDeviceAdapter Output { get; set; }

        AudioDeviceTarget DeviceDestination { get; set; }
        WebRtcEngine DeviceType { get; }
        WebRtcEngineDevice EngineDeviceType { get; }
        WebRtcEngineDevice InputEngineDeviceType { get; }

        int MicLevel { get; set; }
        int OutputLevel { get; set; }
        int InputLevel { get; set; }

        /// <summary>
        /// One flag per call-type default, matching the default-device targets the manager exposes.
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
        /// Takes a NoiseReductionLevel, the type of the NoiseReductionLevel property and of each
        /// NoiseReductionSettings entry.
        /// </summary>
        void SetNoiseReductionLevel(NoiseReductionLevel getNoiseReductionLevel);
    }
}
