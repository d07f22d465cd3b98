/*
 * Audio device settings. Input device, output device and noise suppression level each have three
 * parts: a string getter, a List<string> of choices and a string setter. Mic volume is an int,
 * read with GetMicVolume and changed with AdjustMicVolume.
 */
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface IDevicePanelSuper : IPageBase
    {
        string GetInputDevice();
        List<string> GetInputDeviceList();
        void SetInputDevice(string inputDevice);
        string GetOutputDevice();
        List<string> GetOutputDeviceList();
        void SetOutputDevice(string outputDevice);
        string GetNoiseSuppressionLevel();
        List<string> GetListNoiseSuppressionLevels();
        void SetNoiseSuppressionLevel(string noiseLevel);
        /// <summary>
        /// Noise suppression also has a description string, read separately from its level.
        /// </summary>
        string GetNoiseSuppressionLevelDescription();
        void ClickAudioPlayBack();
        int GetMicVolume();
        void AdjustMicVolume(int level);
    }
}
