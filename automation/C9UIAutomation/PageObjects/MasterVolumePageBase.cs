/*
 * Finds the master volume controls. The constructor switches to the "Popup"-class element inside
 * the given window and roots Element at "VolumeArea". Each getter does a new Relative lookup on
 * every call.
 */
using C9UIAutomation.Elements;
namespace C9UIAutomation.PageObjects
{
	public class MasterVolumePageBase : PageBase
	{
		/// <summary>
		/// The constructor is protected, so only derived pages such as MasterVolumePage can build
		/// this class.
		/// </summary>
		protected MasterVolumePageBase(IWindowElement windowElement)
			: base(GetWindowElement(windowElement))
		{
			Element = WaitCreateElement<IElement>(Locate.ByAutomationId("VolumeArea", ReferenceType.Absolute, null));
		}
		private static IWindowElement GetWindowElement(IWindowElement windowElement)
		{
			return new PageBase(windowElement).WaitCreateElement<IWindowElement>(Locate.ByClassName("Popup", ReferenceType.Relative, null));
		}
		internal IVerticalSliderElement GetVolumeSlider()
		{
			return WaitCreateElement<IVerticalSliderElement>(Locate.ByAutomationId("VolumeSlider", ReferenceType.Relative, null));
		}
		internal IButtonElement GetMuteMasterVolumeButton()
		{
			return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("MuteMasterVolume", ReferenceType.Relative, null));
		}
	}
}
