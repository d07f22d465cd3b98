using System.Collections.Generic;
using System.Linq;
using DrameNix.Contracts;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
	/// <summary>
	/// Represents the ClickToCall Settings page of Trader.
	/// </summary>
	public class ClickToCallSettingsPage : ClickToCallSettingsPageBase, IClickToCallSettingsPage
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="ClickToCallSettingsPage"/> class.
		/// </summary>
		/// <param name="windowElement">The Window element of Trader.</param>
		public ClickToCallSettingsPage(IWindowElement windowElement) : base(windowElement)
		{
        }

		/// <summary>
		/// Gets the MCA registration status
		/// </summary>
		/// <returns></returns>
		public string GetRegistrationStatus()
		{
			// gets the text.
			return GetRegistrationStatusText().Text;
        }

		/// <summary>
		/// Gets the primary line currently selected.
		/// </summary>
		/// <returns></returns>
		public string GetPrimaryLine()
		{
			// gets the text.
			return GetPrimaryLineComboBoxList().GetSelectedItem().Name;
        }

		/// <summary>
		/// Gets the primary line list.
		/// </summary>
		/// <returns></returns>
		public List<string> GetPrimaryLineList()
		{
			// The list is only read while the combo box is expanded, and it is collapsed again
			// only if this method expanded it.
			var combobox = GetPrimaryLineComboBoxList();

			bool collapsed = combobox.IsCollapsed;

			if (collapsed)
				combobox.Expand();

			// The names are copied into a list before collapsing, because the items may not be
			// readable once the combo box is collapsed.
			var primaryLines = combobox.GetItems().Select(line => line.Name).ToList();

			if (collapsed && combobox.IsExpanded)
				combobox.Collapse();

			return primaryLines;
        }

		/// <summary>
		/// Sets the primary line.
		/// </summary>
		/// <param name="selectedPrimaryLine">The selected primary line.</param>
		public void SetPrimaryLine(string selectedPrimaryLine)
		{
			// A name not present in the list makes SelectItemByName fail, and the combo box is
			// then left expanded.
			var combobox = GetPrimaryLineComboBoxList();

			bool collapsed = combobox.IsCollapsed;

			if (collapsed)
				combobox.Expand();

			combobox.SelectItemByName(selectedPrimaryLine);

			if (collapsed && combobox.IsExpanded)
				combobox.Collapse();
        }

		/// <summary>
		/// Gets or sets an value indicating whether Auto Hold is enabled or disabled.
		/// </summary>
		public bool AutoHold
		{
			get => GetAutoHoldToggleButton().Checked;
			set => SetAutoHold(value);
        }

		/// <summary>
		/// Gets or sets an value indicating whether Outlook Search is enabled or disabled.
		/// </summary>
		public bool OutlookSearch
		{
			get => GetOutlookSearchToggleButton().Checked;
			set => SetOutlookSearch(value);
        }

		/// <summary>
		/// Closes the current ClickToCall Settings page
		/// </summary>
		public void Close()
		{
			GetCloseButton().Click();
		}

		/// <summary>
		/// Sets the Auto Hold state.
		/// </summary>
		/// <param name="enabled">if set to <c>true</c> Auto Hold is enabled.</param>
		public void SetAutoHold(bool enabled)
		{
			SetToggleButton(GetAutoHoldToggleButton(), enabled);
		}

		/// <summary>
		/// Sets the Outlook Search state.
		/// </summary>
		/// <param name="enabled">if set to <c>true</c> Outlook Search is enabled.</param>
		public void SetOutlookSearch(bool enabled)
		{
			SetToggleButton(GetOutlookSearchToggleButton(), enabled);
        }

		/// <summary>
		/// Gets the Digit Timer currently selected.
		/// </summary>
		/// <returns></returns>
		public string GetDigitTimer()
		{
			// gets the name.
			return GetDigitTimerComboBoxList().GetSelectedItem().Name;
        }

		/// <summary>
		/// Gets the Digit Timer list.
		/// </summary>
		/// <returns></returns>
		public List<string> GetDigitTimerList()
		{
			var combobox = GetDigitTimerComboBoxList();

			// iterate all
			bool collapsed = combobox.IsCollapsed;

			if (collapsed)
				combobox.Expand();

			var timerList = combobox.GetItems().Select(timer => timer.Name).ToList();

			if (collapsed && combobox.IsExpanded)
				combobox.Collapse();

			return timerList;
        }

		/// <summary>
		/// Sets the Digit Timer.
		/// </summary>
		/// <param name="selectedItem">The selected item.</param>
		public void SetDigitTimer(string selectedItem)
		{
			var combobox = GetDigitTimerComboBoxList();

			bool collapsed = combobox.IsCollapsed;

			if (collapsed)
				combobox.Expand();

			combobox.SelectItemByName(selectedItem);

			if (collapsed && combobox.IsExpanded)
				combobox.Collapse();
        }

        /// <summary>
        /// Gets the Sip Provider text
        /// </summary>
        /// <returns></returns>
        public string GetSipProvider()
        {
            return GetSipSettingProviderText().Text;
        }

        /// <summary>
        /// Gets the Sip Domains text
        /// </summary>
        /// <returns></returns>
        public string GetSipDomains()
        {
            return GetSipSettingDomainsText().Text;
        }

        /// <summary>
        /// Gets the Sip Port text
        /// </summary>
        /// <returns></returns>
        public string GetSipPort()
        {
            return GetSipSettingPortText().Text;
        }

        /// <summary>
        /// Gets the Sip Dial Plan text
        /// </summary>
        /// <returns></returns>
        public string GetSipDialPlan()
        {
            return GetSipSettingDialPlanText().Text;
        }

        /// <summary>
        /// Gets the Sip Mac Address
        /// </summary>
        /// <returns></returns>
        public string GetSipMacAddress()
        {
            return GetSipSettingMacAddressText().Text;
        }

        /// <summary>
        /// Gets the registration info for the line specified by the line number
        /// </summary>
        /// <param name="lineNumber">The Line Number.</param>
        /// <returns></returns>
        public ClickToCallLineRegistration GetLineRegistration(string lineNumber)
        {
            var lineRegistrationsPanel = GetLineRegistrationsPanel(lineNumber);

            // All three values are read as raw text from the panel for the given line, with no
            // parsing.
            return new ClickToCallLineRegistration
            {
                Number = lineRegistrationsPanel.GetRegistrationNumberText().Text,
                NumberOfAppearances = lineRegistrationsPanel.GetRegistrationNumberOfAppearanceText().Text,
                Status = lineRegistrationsPanel.GetRegistrationStatusText().Text
            };
        }

        private void SetToggleButton(IToggleButtonElement toggleButton, bool enabled)
        {
	        // Toggle receives the target state, so calling it when the button is already in that
	        // state is expected to leave it unchanged.
	        toggleButton.Toggle(enabled);
        }
	}

    public class ClickToCallLineRegistration
    {
        public string Number { get; set; }

        public string NumberOfAppearances { get; set; }

        public string Status { get; set; }
    }
}
