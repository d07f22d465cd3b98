using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.Controls;

namespace C9UIAutomation.PageObjects
{
	/// <summary>
	/// Represents the button board Settings page of Trader.
	/// </summary>
	public class ButtonBoardSettingsPage : ButtonBoardSettingsPageBase, IButtonBoardSettingsPage
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="ButtonBoardSettingsPage"/> class.
		/// </summary>
		/// <param name="windowElement">The Window element of Trader.</param>
		public ButtonBoardSettingsPage(IWindowElement windowElement) : base(windowElement)
		{
		}

		/// <summary>
		/// Gets the Button Board Button Information list on the current settings page.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<ButtonBoardButtonInfo> GetButtonBoardButtonInfoList()
		{
			// The sequence is lazy, so each item is built only as the caller enumerates, and the
			// page must still be open at that point.
			IElementList<IButtonElement> buttons = GetButtonBoardButtonList();

			foreach (IButtonElement button in buttons.GetItems())
			{
				yield return new ButtonBoardButtonInfo(GetButtonBoardButtonPageBase(button));
			}
		}

		/// <summary>
		/// Gets the selected button board button number.
		/// A return value of 0 identifies there is no Button board button selected.
		/// </summary>
		/// <returns></returns>
		public int GetSelectedButtonBoardButtonNumber()
		{
			// The panel reports the selected button number through ItemStatus as text, for example
			// "12", which gives 12.
			string name = GetButtonBoardPanel().ItemStatus;

			// Empty or null status means nothing is selected, which is reported as 0, so 0 can
			// never be used as a real button number.
			if (string.IsNullOrEmpty(name))
				return 0;

			// A non-numeric status throws a FormatException rather than returning 0.
			return int.Parse(name);
		}

		/// <summary>
		/// Gets a value indicating whether a button board button is selected.
		/// </summary>
		/// <returns></returns>
		public bool IsAButtonBoardButtonSelected()
		{
			return !string.IsNullOrEmpty(GetButtonBoardPanel().ItemStatus);
		}

		/// <summary>
		/// Selects a button on the button board.
		/// </summary>
		/// <param name="buttonNumber">The button number.</param>
		public void SelectButtonBoardButton(int buttonNumber)
		{
			// Invoking an already selected button is skipped, so repeated calls leave the
			// selection unchanged.
			if (GetSelectedButtonBoardButtonNumber() != buttonNumber)
				GetButtonBoardButton(buttonNumber).Invoke();
		}

		/// <summary>
		/// Gets the Button Board Button Information of the selected Button Board button.
		/// </summary>
		/// <returns></returns>
		public ButtonBoardButtonInfo GetButtonBoardButtonInfo()
		{
			// The no-argument overload only reads the current selection and throws when none
			// exists, so callers must select first.
			int selectedButtonNumber = GetSelectedButtonBoardButtonNumber();

			if (selectedButtonNumber == 0)
				throw new Exception("No button selected on the button board settings page");

			return new ButtonBoardButtonInfo(GetButtonBoardButtonPageBase(GetButtonBoardButton(selectedButtonNumber)));
		}

		/// <summary>
		/// Gets the Button Board Button Information from the button board button.
		/// </summary>
		/// <param name="buttonNumber">The button number.</param>
		/// <returns></returns>
		public ButtonBoardButtonInfo GetButtonBoardButtonInfo(int buttonNumber)
		{
			// Selection is followed by a fixed pause before reading, because the displayed details
			// can lag behind the new selection.
			SelectButtonBoardButton(buttonNumber);
			// SelectingButtonBoardButton does not always wait for the buttons to update.
			Thread.Sleep(200);
			return GetButtonBoardButtonInfo();
		}

		/// <summary>
		/// Sets the pinned or unpinned state on the currently selected Call Button.
		/// </summary>
		/// <param name="pinned">if set to <c>true</c> the Trader button gets pinned.</param>
		/// <param name="unpinAll">if set to <c>true</c> all elements that is pinned for the current lineup will be unpinned.</param>
		public void SetPinButtonBoardButton(bool pinned = true, bool unpinAll = false)
        {
	        // The page object is created up front so the confirmation dialog raised by the toggle
	        // can be answered afterwards.
	        TraderWindowPage traderWindowPage = new TraderWindowPage(WindowElement);

	        // Emptiness is read before toggling because it decides which dialog answer is used
	        // when pinning.
	        bool isEmpty = GetButtonBoardButtonInfo().IsEmpty;

            var toggle = GetPinToggleButton();

            // Nothing happens, and no dialog is expected, when the button is already in the
            // requested state.
            if (toggle.Checked != pinned)
			{
				// Change state
				toggle.Click();

                // Verify pinned state is changed ok
                Utils.IsTrueBeforeTimeOut(() => toggle.Checked == pinned, 10000, 100);

                if (pinned)
				{
					// Pinning an empty button is confirmed with Clear, while an assigned one is
					// confirmed with Ok.
					if (isEmpty)
					{
						traderWindowPage.GetMessageDialogPage().Clear();
					}
					else
						traderWindowPage.GetMessageDialogPage().Ok();
				}
				else
				{
					// On unpinning, unpinAll picks between clearing on all pages and clearing only
					// on this page.
					if (unpinAll)
						traderWindowPage.GetMessageDialogPage().ClearOnAllPages();
					else
						traderWindowPage.GetMessageDialogPage().ClearOnThisPage();
				}

                // ensure the message dialog is closed
                Utils.IsFalseBeforeTimeOut(() => traderWindowPage.HasMessageDialog);

            }
		}

		/// <summary>
		/// Sets the pinned or unpinned state on the currently selected Call Button.
		/// </summary>
		/// <param name="buttonNumber">The button number.</param>
		/// <param name="pinned">if set to <c>true</c> the Trader button gets pinned.</param>
		/// <param name="unpinAll">if set to <c>true</c> all elements that is pinned for the current lineup will be unpinned.</param>
		public void SetPinButtonBoardButton(int buttonNumber, bool pinned = true, bool unpinAll = false)
		{
			// Every numbered overload first selects the button, then applies the no-argument
			// version to the new selection.
			SelectButtonBoardButton(buttonNumber);
			SetPinButtonBoardButton(pinned, unpinAll);
		}

		/// <summary>
		/// Checks if the currently selected Button Board Button is pinned.
		/// </summary>
		/// <returns></returns>
		public bool IsButtonPinned()
		{
			var toggle = GetPinToggleButton();
			return toggle.Checked;
		}

		/// <summary>
		/// Checks if the button board button for the specified button number is pinned.
		/// </summary>
		/// <param name="buttonNumber">The button number.</param>
		/// <returns></returns>
		public bool IsButtonPinned(int buttonNumber)
		{
			SelectButtonBoardButton(buttonNumber);
			return IsButtonPinned();
		}

		/// <summary>
		/// Checks if the currenty selected Button Board Button is Momentary.
		/// </summary>
		/// <returns></returns>
		public bool IsButtonBoardButtonMomentary()
		{
			// A missing momentary control, or a status that does not parse as a boolean, both
			// count as not momentary.
			if (TryGetMomentaryButton(out var momentaryButton))
				return bool.TryParse(momentaryButton.ItemStatus, out var isMomentaty) && isMomentaty;

			return false;
		}

		/// <summary>
		/// Checks if the button board button for the specified button number is Momentary.
		/// </summary>
		/// <returns></returns>
		public bool IsButtonBoardButtonMomentary(int buttonNumber)
		{
			SelectButtonBoardButton(buttonNumber);
			return IsButtonBoardButtonMomentary();
		}

		/// <summary>
		/// Sets the currently selected Button Board Button Momentary or Latching.
		/// </summary>
		/// <param name="enabled">If true sets Momentary, set false to set Latching.</param>
		public void SetButtonBoardButtonMomentary(bool enabled = true)
		{
			// After invoking, the state is polled until it matches, and an exception is thrown if
			// it never does.
			if (enabled)
			{
				GetMomentaryButton().Invoke();

				if (Utils.IsTrueBeforeTimeOut(() => IsButtonBoardButtonMomentary()) == false)
					throw new Exception($"Could not set Button to Momentary in time");
			}
			else
			{
				GetLatchingButton().Invoke();

				if (Utils.IsFalseBeforeTimeOut(() => IsButtonBoardButtonMomentary()) == false)
					throw new Exception($"Could not set Button to Latching in time");
			}
		}

		/// <summary>
		/// Sets the Button Board Button referred to by the button number Momentary or Latching.
		/// </summary>
		/// <param name="buttonNumber">The Button number.</param>
		/// <param name="enabled">If true sets Momentary, set false to set Latching.</param>
		public void SetButtonBoardButtonMomentary(int buttonNumber, bool enabled = true)
		{
			SelectButtonBoardButton(buttonNumber);
			SetButtonBoardButtonMomentary(enabled);
		}

		/// <summary>
		/// Sets the currently selected Button Board Button Latching or Momentary.
		/// </summary>
		/// <param name="enabled">If true sets Latching, set false to set Momentary.</param>
		public void SetButtonBoardButtonLatching(bool enabled = true)
		{
			// Latching is just the inverse of momentary, so both paths share one implementation.
			SetButtonBoardButtonMomentary(!enabled);
		}

		/// <summary>
		/// Sets the Button Board Button referred to by the button number Latching or Momentary.
		/// </summary>
		/// <param name="buttonNumber">The Button number.</param>
		/// <param name="enabled">If true sets Latching, set false to set Momentary.</param>
		public void SetButtonBoardButtonLatching(int buttonNumber, bool enabled = true)
		{
			SetButtonBoardButtonMomentary(buttonNumber, !enabled);
		}

		/// <summary>
		/// Gets the available Call Button names for the currently selected Button board button
		/// </summary>
		/// <returns></returns>
		public IEnumerable<string> GetCallButtonLabelList()
		{
			// Labels come from the auto-complete list, one entry per call button page in the list.
			return GetCallButtonAutoCompleteBox().GetPageList(GetCallButtonPageBase).Select(page => page.GetNameText().Text);
		}

		/// <summary>
		/// Gets the available Call Button names for the specified button board button
		/// </summary>
		/// <param name="buttonNumber">The Button board button number.</param>
		/// <returns></returns>
		public IEnumerable<string> GetCallButtonLabelList(int buttonNumber)
		{
			SelectButtonBoardButton(buttonNumber);
			return GetCallButtonLabelList();
		}

		/// <summary>
		/// Checks if the currently selected Button Board Button is assigned to a Trader Button
		/// </summary>
		/// <returns></returns>
		public bool IsButtonBoardButtonAssigned()
		{
			return !GetButtonBoardButtonInfo().IsEmpty;
		}

		/// <summary>
		/// Checks if the ButtonBoardButton for the specified button number is assigned to a Trader Button
		/// </summary>
		/// <returns></returns>
		public bool IsButtonBoardButtonAssigned(int buttonNumber)
		{
			SelectButtonBoardButton(buttonNumber);
			return IsButtonBoardButtonAssigned();
		}

		/// <summary>
		/// Gets the Call Button label of the currently selected Button board lightbutton
		/// </summary>
		/// <returns></returns>
		public string GetButtonBoardButtonCallButtonLabel()
		{
			// Reading the label of an unassigned button throws instead of returning an empty text.
			if (IsButtonBoardButtonAssigned() == false)
				throw new Exception("No Trader Button selected for the ButtonBoard button");

			return GetCallButtonAutoCompleteBox().GetTextBoxElement().Value;
		}

		/// <summary>
		/// Gets the Call Button label of the Button board button referred to by the Button board button number.
		/// </summary>
		/// <returns></returns>
		public string GetButtonBoardButtonCallButtonLabel(int buttonNumber)
		{
			SelectButtonBoardButton(buttonNumber);
			return GetButtonBoardButtonCallButtonLabel();
		}

		/// <summary>
		/// Assigns the specified Trader Call Button to the currently selected Button board button.
		/// </summary>
		/// <param name="buttonLabel">The name of the Call button to assign to the Button board button.</param>
		public void AssignCallButtonToButtonBoardButton(string buttonLabel)
        {
			// Check if a call button is already assigned
			if (IsButtonBoardButtonAssigned()) 
			{
				// Assigning the same label again is a no-op, which also avoids clearing the
				// current assignment.
				if (GetButtonBoardButtonCallButtonLabel() == buttonLabel) 
					return;

				// We need to clear the button before we can assign a new button label
				GetClearSelectedButton().Click();
			}

            // The first list entry whose name text equals the label exactly is chosen, and the
            // match is case-sensitive.
            GetCallButtonAutoCompleteBox().Select(element => GetCallButtonPageBase(element).GetNameText().Text == buttonLabel);
        }

		/// <summary>
		/// Assigns the specified Trader Call Button to the currently selected Button board button.
		/// </summary>
		/// <param name="buttonIndex">Zero base index to identify the Call button to assign to the Button board button.</param>
		public void AssignCallButtonToButtonBoardButton(int buttonIndex)
		{
			var autoCompleteBox = GetCallButtonAutoCompleteBox();

			// Separator rows are dropped so the zero-based index counts only real call buttons,
			// for example rows A, separator, B give B index 1.
			var items = autoCompleteBox
				.GetElementList()
				.GetItems()
				.Where(item => GetCallButtonPageBase(item).Type.Equals("Separator") == false)
				.ToList();

			if (buttonIndex < 0 || buttonIndex >= items.Count) throw new IndexOutOfRangeException($"No Trader button at index {buttonIndex}");

			var button = items.ElementAt(buttonIndex);

			// A disabled entry is taken to be already assigned elsewhere, so it is rejected rather
			// than selected.
			if (button.IsEnabled == false)
				throw new Exception("Call Button is already assigned");

			// The item is matched again by runtime id, so items with the same label cannot be
			// confused.
			autoCompleteBox.Select(element => element.GetRuntimeId() == button.GetRuntimeId());
		}

		/// <summary>
		/// Assigns the specified Trader Call Button to the button board button referred to.
		/// </summary>
		/// <param name="buttonNumber">The Button board button number.</param>
		/// <param name="buttonLabel">The name of the Call button to assign to the Button board button.</param>
		public void AssignCallButtonToButtonBoardButton(int buttonNumber, string buttonLabel)
		{
			SelectButtonBoardButton(buttonNumber);
			AssignCallButtonToButtonBoardButton(buttonLabel);
		}

		/// <summary>
		/// Assigns the specified Trader Call Button to the button board button referred to.
		/// </summary>
		/// <param name="buttonNumber">The Button board button number.</param>
		/// <param name="buttonIndex">Zero base index to identify the Call button to assign to the Button board button.</param>
		public void AssignCallButtonToButtonBoardButton(int buttonNumber, int buttonIndex)
		{
			SelectButtonBoardButton(buttonNumber);
			AssignCallButtonToButtonBoardButton(buttonIndex);
		}

		/// <summary>
		/// Clears the currently selected Button Board button from the assigned Trader Button.
        /// This is a non reversable procedure.
        /// If the Button is pinned, it clears pinned state as well.
		/// </summary>
		public void ClearButtonBoardButton(bool unpinAll = false)
		{
			TraderWindowPage traderWindowPage = new TraderWindowPage(WindowElement);
			// The pinned state is checked after clearing, and only a pinned button is expected to
			// raise the dialog that asks where to clear.
			GetClearSelectedButton().Click();

			if (TryGetPinToggleButton(out var toggle) && toggle.Checked)
			{
				if (unpinAll)
					traderWindowPage.GetMessageDialogPage().ClearOnAllPages();
                else
					traderWindowPage.GetMessageDialogPage().ClearOnThisPage();
            }

            // ensure the message dialog is closed
			Utils.IsTrueBeforeTimeOut(() => traderWindowPage.HasMessageDialog == false);
		}

		/// <summary>
		/// Clears the Button Board button referred to by the button number from the assigned Trader Button.
		/// This is a non reversable procedure.
		/// If the Button is pinned, it clears pinned state as well.
		/// </summary>
		public void ClearButtonBoardButton(int buttonNumber, bool unpinAll = false)
		{
			SelectButtonBoardButton(buttonNumber);
			ClearButtonBoardButton(unpinAll);
		}

		/// <summary>
		/// Navigates to the next Button Board page.
		/// If current page is the last, the first page is activated.
		/// </summary>
		public void NavigateNextButtonBoardPage()
		{
			// According to the summary, moving past the last page wraps around to the first.
			GetArrowDownButton().Click();
		}

		/// <summary>
		/// Navigates to the previous Button Board page.
		/// </summary>
		public void NavigatePreviousButtonBoardPage()
		{
			GetArrowUpButton().Click();
		}

		/// <summary>
		/// Selects the specified Button Board page from the Page combobox.
		/// </summary>
		public void SelectButtonBoardPage(int pageNumber)
		{
			var comboBox = GetPageLabelComboBox();
			bool collapsed = comboBox.IsCollapsed;

			// The combo box is returned to the collapsed state it started in, even when the
			// selection fails.
			try
			{
				if (collapsed)
					comboBox.Expand();

				comboBox.SelectItemByName($"Page {pageNumber}");
			}
			catch (Exception exc)
			{
				// Any selection failure is rethrown with the page number, keeping only the message
				// of the original exception.
				throw new Exception($"Could not identify the Page number {pageNumber} in the combobox list: {exc.Message}"); 
			}
			finally
			{
				if (collapsed)
					comboBox.Collapse();
			}
		}

		/// <summary>
		/// Gets a value indicating whether there is a active/selected page.
		/// </summary>
		public bool HasCurrentButtonBoardPage()
		{
			return string.IsNullOrEmpty(GetPageLabelComboBox().GetSelectedItem().Name) == false;
		}

		/// <summary>
		/// Gets the current selected button board page
		/// </summary>
		/// <returns></returns>
		public int GetCurrentButtonBoardPage()
		{
			// The name is expected as "Page N", so the second token is parsed; a name without a
			// space throws IndexOutOfRangeException, and a non-numeric token gives 0.
			string[] tokens = GetPageLabelComboBox().GetSelectedItem().Name.Split(' ');

			if (int.TryParse(tokens[1], out var page))
				return page;

			return 0;
		}

		/// <summary>
		/// Gets the Custom Button board page name.
		/// </summary>
		/// <returns></returns>
		public string GetButtonBoardPageCustomName()
		{
			return GetCustomPageLabelTextBox().Value;
		}

		/// <summary>
		/// Gets the Custom Button board page name.
		/// </summary>
		/// <param name="pageNumber">The page number.</param>
		/// <returns></returns>
		public string GetButtonBoardPageCustomName(int pageNumber)
		{
			SelectButtonBoardPage(pageNumber);
			return GetButtonBoardPageCustomName();
		}

		/// <summary>
		/// Sets the Custom Button Board page name.
		/// </summary>
		/// <param name="pageName">Name of the page.</param>
		public void SetCustomButtonBoardPageName(string pageName)
		{
			GetCustomPageLabelTextBox().SetValue(pageName);
		}

		/// <summary>
		/// Sets the Custom Button Board page name.
		/// </summary>
		/// <param name="pageNumber">The page number.</param>
		/// <param name="pageName">Name of the page.</param>
		public void SetCustomButtonBoardPageName(int pageNumber, string pageName)
		{
			SelectButtonBoardPage(pageNumber);
			SetCustomButtonBoardPageName(pageName);
		}

		/// <summary>
		/// Close the ButtonBoard Settings page - caller must confirm the "Leave page" message dialog
		/// </summary>
		/// <param name="cancelClose">If true cancel the Close otherwise close the page</param>
		public void Close(bool cancelClose)
		{
			TraderWindowPage traderWindowPage = new TraderWindowPage(WindowElement);
			
			// Closing this page raises a Leave page dialog, which is answered here and waited on
			// until it is gone.
			Close();

			if (cancelClose)
				traderWindowPage.GetMessageDialogPage().Cancel();
            else
				traderWindowPage.GetMessageDialogPage().Leave();

            // Don't continue until the message dialog has been closed
			Utils.IsTrueBeforeTimeOut(() => traderWindowPage.HasMessageDialog == false);
		}

		/// <summary>
		/// Saves the changes.
		/// </summary>
		public void SaveChanges()
		{
			GetSaveLayoutButton().Click();
		}

		/// <summary>
		/// Gets the title of the ButtonBoard Settings page.
		/// </summary>
		/// <returns></returns>
		public string GetTitle()
		{
			return GetTitleText().Text;
		}
	}
}
