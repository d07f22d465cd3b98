/*
 * Drives the settings panel. Each Open method calls OpenSettings to make its toggle checked, then
 * calls the matching Get method. A Get method builds the sub-page on the same window only while
 * that toggle is checked, and throws otherwise. IsButtonAvailable reports which toggles can be
 * located. The log-out methods click the log-out button, then answer the confirmation on a
 * LogOutSettingsPageBase built on the same window.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
namespace C9UIAutomation.PageObjects
{
	public class SettingsPage : SettingsPageBase, ISettingsPage
	{
		public SettingsPage(IWindowElement windowElement, IElement element)
			: base(windowElement, element)
		{
		}
		public IAudioDevicesSettingsPage GetAudioDevicesSettings()
		{
			// Calling this before the toggle is checked throws, so use the Open method or check
			// the state first.
			if (GetAudioDevicesSettingsButton().Checked)
			{
				return new AudioDevicesSettingsPage(WindowElement);
			}
			throw new Exception("Audio devices settings page is not opened");
		}
		public IAudioDevicesSettingsPage OpenAudioDevicesSettings()
		{
			// OpenSettings throws if the toggle never becomes checked, so the Get call that
			// follows only checks the state again.
			OpenSettings(GetAudioDevicesSettingsButton());
			return GetAudioDevicesSettings();
		}
		public IApplicationSettingsPage GetApplicationSettings()
		{
			if (GetApplicationSettingsButton().Checked)
			{
				return new ApplicationSettingsPage(WindowElement);
			}
			throw new Exception("Application settings page is not opened");
		}
		public IApplicationSettingsPage OpenApplicationSettings()
		{
			OpenSettings(GetApplicationSettingsButton());
			return GetApplicationSettings();
		}
		public IButtonBoardSettingsPage GetButtonBoardSettings()
		{
			if (GetButtonBoardSettingsButton().Checked)
			{
				return new ButtonBoardSettingsPage(WindowElement);
			}
			throw new Exception("Button board settings page is not opened");
		}
		public IButtonBoardSettingsPage OpenButtonBoardSettings()
		{
			OpenSettings(GetButtonBoardSettingsButton());
			return GetButtonBoardSettings();
		}
		public IClickToCallSettingsPage GetClickToCallSettings()
		{
			if (GetClickToCallSettingsButton().Checked)
			{
				return new ClickToCallSettingsPage(WindowElement);
			}
			throw new Exception("Click to Call settings page is not opened");
		}
		public IClickToCallSettingsPage OpenClickToCallSettings()
		{
			OpenSettings(GetClickToCallSettingsButton());
			return GetClickToCallSettings();
		}
		public ICloudDialToneSettingsPage GetCloudDialToneSettings()
		{
			if (GetCloudDialToneSettingsButton().Checked)
			{
				return new CloudDialToneSettingsPage(WindowElement);
			}
			throw new Exception("Cloud Dial Tone Settings is not opened");
		}
		public ICloudDialToneSettingsPage OpenCloudDialToneSettings()
		{
			OpenSettings(GetCloudDialToneSettingsButton());
			return GetCloudDialToneSettings();
		}
		public INeighborSettingsPage GetNeighborSettings()
		{
			if (GetDynamicNeighborsSettingsButton().Checked)
			{
				return new NeighborsSettingsPage(WindowElement);
			}
			throw new Exception("Neighbor settings page is not opened");
		}
		public INeighborSettingsPage OpenNeighborSettings()
		{
			OpenSettings(GetDynamicNeighborsSettingsButton());
			return GetNeighborSettings();
		}
		public IFunctionButtonsSettingsPage GetFunctionButtonsSettings()
		{
			if (GetFunctionButtonsSettingsButton().Checked)
			{
				return new FunctionButtonsSettingsPage(WindowElement);
			}
			throw new Exception("Function buttons settings page is not opened");
		}
		public IFunctionButtonsSettingsPage OpenFunctionButtonsSettings()
		{
			OpenSettings(GetFunctionButtonsSettingsButton());
			return GetFunctionButtonsSettings();
		}
		public INotificationsSettingsPage GetNotificationsSettings()
		{
			if (GetNotificationsSettingsButton().Checked)
			{
				return new NotificationsSettingsPage(WindowElement);
			}
			throw new Exception("Notification settings page is not opened");
		}
		public INotificationsSettingsPage OpenNotificationsSettings()
		{
			OpenSettings(GetNotificationsSettingsButton());
			return GetNotificationsSettings();
		}
		public bool IsButtonAvailable(SettingsPageButtons button)
		{
			// Only the values listed here are mapped to a locate attempt; any other value returns
			// false.
			switch (button)
			{
				case SettingsPageButtons.AudioDevices:
					return TryLocateAudioDevicesSettingsButton();
				case SettingsPageButtons.FunctionButtons:
					return TryLocateFunctionButtonSettingsButton();
				case SettingsPageButtons.CloudDialTone:
					return TryLocateCloudDialToneSettingsButton();
				case SettingsPageButtons.NotificationsSettings:
					return TryLocateNotificationsSettingsButton();
				case SettingsPageButtons.Neighbors:
					return TryLocateNeighborsSettingsButton();
				case SettingsPageButtons.ButtonBoard:
					return TryLocateButtonBoardSettingsButton();
				case SettingsPageButtons.LogOut:
					return TryLocateLogOutButton();
				default:
					return false;
			}
		}
		public void LogOut()
		{
			// The null-conditional operators skip missing buttons without error, so this can
			// return without having logged out.
			GetLogOutButton()?.Click();
			var logOutSettingsPageBase = new LogOutSettingsPageBase(WindowElement);
			logOutSettingsPageBase.GetYesButton()?.Click();
		}
		public void CancelLogOut()
		{
			GetLogOutButton()?.Click();
			var logOutSettingsPageBase = new LogOutSettingsPageBase(WindowElement);
			// No answers the confirmation, so the session stays logged in.
			logOutSettingsPageBase.GetNoButton()?.Click();
		}
		public IExitComplianceProgressViewPage LogOutAndWaitForComplianceProgressViewPage(TimeSpan timeout)
		{
			GetLogOutButton()?.Click();
			var logOutSettingsPageBase = new LogOutSettingsPageBase(WindowElement);
			logOutSettingsPageBase.GetYesButton()?.Click();
			// The cast truncates the timeout to whole milliseconds, so 30 seconds becomes 30000
			// and 2.5 ms becomes 2.
			return new ExitComplianceProgressViewPage(WindowElement, (int)timeout.TotalMilliseconds);
		}
		public bool LogOutAndCheckComplianceProgressViewPage(TimeSpan timeout)
		{
			GetLogOutButton()?.Click();
			var logOutSettingsPageBase = new LogOutSettingsPageBase(WindowElement);
			logOutSettingsPageBase.GetYesButton()?.Click();
			try
			{
				// Only the constructor's outcome matters and the page object is discarded. Any
				// exception it throws becomes false.
				var unused = new ExitComplianceProgressViewPage(WindowElement, (int)timeout.TotalMilliseconds);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		/// <summary>
		/// The three steps must run in this order. A null toggle throws, and a toggle that is
		/// already checked gets no click, because clicking it would uncheck it. Otherwise the
		/// toggle must report Enabled, then it is clicked, then it must report Checked. Each wait
		/// passes 5000 and 100 to IsTrueBeforeTimeOut, and each failed wait throws its own message.
		/// </summary>
		private void OpenSettings(IToggleButtonElement toggleButton)
		{
			if (toggleButton == null)
			{
				throw new Exception("The settings button does not exist");
			}
			if (!toggleButton.Checked)
			{
				if (!Utils.IsTrueBeforeTimeOut(() => toggleButton.Enabled, 5000, 100))
				{
					throw new Exception("Settings is not enabled");
				}
				toggleButton.Click();
				if (!Utils.IsTrueBeforeTimeOut(() => toggleButton.Checked, 5000, 100))
				{
					throw new Exception("Settings did not open");
				}
			}
		}
	}
}
