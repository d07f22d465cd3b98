/*
 * Drives the do-not-disturb popup: it reads and sets the main toggle, two checkboxes and a
 * receive-call drop-down, and it closes the popup. Each member gets its control fresh from a
 * DoNotDisturbPageBase getter. The setters click only when the shown state differs from the
 * requested one, so asking for the state already shown does nothing.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
namespace C9UIAutomation.PageObjects
{
	public class DoNotDisturbPage : DoNotDisturbPageBase, IDoNotDisturbPage, IPageBase
	{
		public DoNotDisturbPage(IWindowElement windowElement)
			: base(windowElement)
		{
		}
		public bool GetDoNotDisturb()
		{
			return GetDoNotDisturbEnabledToggleButton().Checked;
		}
		public void SetDoNotDisturb(bool state)
		{
			IToggleButtonElement doNotDisturbEnabledToggleButton = GetDoNotDisturbEnabledToggleButton();
			// A click flips the toggle, so this check keeps the call idempotent. With Checked true
			// and state false there is one click; with Checked true and state true there is none.
			if (doNotDisturbEnabledToggleButton.Checked != state)
			{
				doNotDisturbEnabledToggleButton.Click();
			}
		}
		public bool GetDoNotDisturbIntercom()
		{
			return GetIntercomDoNotDisturbCheckBox().Checked;
		}
		public void SetDoNotDisturbIntercom(bool state)
		{
			ICheckBoxElement intercomDoNotDisturbCheckBox = GetIntercomDoNotDisturbCheckBox();
			if (intercomDoNotDisturbCheckBox.Checked != state)
			{
				intercomDoNotDisturbCheckBox.Click();
			}
		}
		public bool GetDoNotDisturbCloudDialTone()
		{
			return GetCloudDialToneDoNotDisturbCheckBox().Checked;
		}
		public void SetDoNotDisturbCloudDialTone(bool state)
		{
			ICheckBoxElement cloudDialToneDoNotDisturbCheckBox = GetCloudDialToneDoNotDisturbCheckBox();
			if (cloudDialToneDoNotDisturbCheckBox.Checked != state)
			{
				cloudDialToneDoNotDisturbCheckBox.Click();
			}
		}
		public ReceiveCallMode GetDoNotDisturbReceiveCallMode()
		{
			return GetDynamicIntercomReceiveCallStateComboBoxList().GetSelectedItem().Name.ToReceiveCallMode();
		}
		public void SetDoNotDisturbReceiveCallMode(ReceiveCallMode state)
		{
			IComboBoxElement dynamicIntercomReceiveCallStateComboBoxList = GetDynamicIntercomReceiveCallStateComboBoxList();
			// The starting state is kept so that the drop-down can be put back the way it was
			// found.
			bool isCollapsed = dynamicIntercomReceiveCallStateComboBoxList.IsCollapsed;
			if (isCollapsed)
			{
				dynamicIntercomReceiveCallStateComboBoxList.Expand();
			}
			// The item is matched by the enum member's name, so the list must show items named
			// exactly like ReceiveCallMode members.
			dynamicIntercomReceiveCallStateComboBoxList.SelectItemByName(state.ToString());
			// The list is collapsed again only if it started collapsed and is still open after the
			// selection. A list that was already open stays open.
			if (isCollapsed && dynamicIntercomReceiveCallStateComboBoxList.IsExpanded)
			{
				dynamicIntercomReceiveCallStateComboBoxList.Collapse();
			}
		}
		public void Close()
		{
			// The null-conditional operator skips the click when the getter returns no button.
			GetCloseButton()?.Click();
		}
	}
}
