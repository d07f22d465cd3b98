/*
 * Exposes the master volume control: mute state, the current level with its minimum and maximum,
 * and several ways to set the level.
 */
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public interface IMasterVolumePage : IPageBase
    {
        bool IsMuted();

        void Mute();
        void UnMute();

        void AdjustVolume(int level);
        /// <summary>
        /// sliderControlType defaults to SliderControlType.UiAutomation; the mouse-click and
        /// mouse-drag variants below take only the level.
        /// </summary>
        void SetVolume(int level, SliderControlType sliderControlType = SliderControlType.UiAutomation);

        void SetVolumeWithMouseClick(int level);
        void SetVolumeWithMouseDrag(int level);

        int GetVolume();
        int GetMinimumVolume();
        int GetMaximumVolume();
    }
}
