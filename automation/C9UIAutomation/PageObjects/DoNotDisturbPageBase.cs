/*
 * Finds the controls of the do-not-disturb popup. The constructor first finds a "Popup"-class
 * element inside the given window and uses it as this page's window. It then sets Element to the
 * "DndArea" element. Each getter runs a new Relative lookup by automation id on every call, so no
 * control is held between calls.
 */
using C9UIAutomation.Elements;
namespace C9UIAutomation.PageObjects
{
	public class DoNotDisturbPageBase : PageBase
	{
		public DoNotDisturbPageBase(IWindowElement windowElement)
			: base(GetWindowElement(windowElement))
		{
			Element = WaitCreateElement<IElement>(Locate.ByAutomationId("DndArea", ReferenceType.Absolute, null));
		}
		private static IWindowElement GetWindowElement(IWindowElement windowElement)
		{
			// This helper is static because it supplies the base constructor's argument, and
			// instance members can't be used there. A temporary PageBase built on the outer window
			// does the search.
			return new PageBase(windowElement).WaitCreateElement<IWindowElement>(Locate.ByClassName("Popup", ReferenceType.Relative, null));
		}
		internal IButtonElement GetCloseButton()
		{
			return WaitCreateElement<IButtonElement>(Locate.ByAutomationId("SettingsCloseBlk", ReferenceType.Relative, null));
		}
		internal IToggleButtonElement GetDoNotDisturbEnabledToggleButton()
		{
			return WaitCreateElement<IToggleButtonElement>(Locate.ByAutomationId("DndEnabled", ReferenceType.Relative, null));
		}
		internal ICheckBoxElement GetIntercomDoNotDisturbCheckBox()
		{
			return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("IntercomDndCheckBox", ReferenceType.Relative, null));
		}
		internal ICheckBoxElement GetCloudDialToneDoNotDisturbCheckBox()
		{
			return WaitCreateElement<ICheckBoxElement>(Locate.ByAutomationId("PbxDndCheckbox", ReferenceType.Relative, null));
		}
		internal IComboBoxElement GetDynamicIntercomReceiveCallStateComboBoxList()
		{
			return WaitCreateElement<IComboBoxElement>(Locate.ByAutomationId("DynamicIntercomReceiveCallStateDropDown", ReferenceType.Relative, null));
		}
	}
}
