/*
 * Reads and changes the master volume through the popup's slider and mute button. Mute and UnMute
 * call IsMuted first and click only to change the state. Every volume setter passes a level and a
 * SliderControlType to the same slider SetValue call.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
namespace C9UIAutomation.PageObjects
{
	public class MasterVolumePage : MasterVolumePageBase, IMasterVolumePage, IPageBase
	{
		public MasterVolumePage(IWindowElement windowElement)
			: base(windowElement)
		{
		}
		public bool IsMuted()
		{
			// Convert.ToBoolean(true).ToString() is "True", and == on strings is ordinal and
			// case-sensitive. So an ItemStatus of "true", an empty one or a null one reads as not
			// muted.
			return GetMuteMasterVolumeButton().ItemStatus == Convert.ToBoolean(true).ToString();
		}
		public void Mute()
		{
			if (!IsMuted())
			{
				GetMuteMasterVolumeButton().Click();
			}
		}
		public void UnMute()
		{
			if (IsMuted())
			{
				GetMuteMasterVolumeButton().Click();
			}
		}
		/// <summary>
		/// Same as SetVolume with its default, the mouse wheel.
		/// </summary>
		public void AdjustVolume(int level)
		{
			SetVolume(level, SliderControlType.MouseWheel);
		}
		public void SetVolume(int level, SliderControlType sliderControlType = SliderControlType.MouseWheel)
		{
			GetVolumeSlider().SetValue(level, sliderControlType);
		}
		public void SetVolumeWithMouseClick(int level)
		{
			SetVolume(level, SliderControlType.PointerClick);
		}
		public void SetVolumeWithMouseDrag(int level)
		{
			SetVolume(level, SliderControlType.PointerDrag);
		}
		public int GetVolume()
		{
			return GetVolumeSlider().Value;
		}
		public int GetMinimumVolume()
		{
			return GetVolumeSlider().MinimumValue;
		}
		public int GetMaximumVolume()
		{
			return GetVolumeSlider().MaximumValue;
		}
	}
}
