using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Represents the Cloud Dial Tone Settings page of Trader.
    /// </summary>
    public class CloudDialToneSettingsPage : CloudDialToneSettingsPageBase, ICloudDialToneSettingsPage
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="CloudDialToneSettingsPage"/> class.
		/// </summary>
		/// <param name="windowElement">The Window element of Trader</param>
		public CloudDialToneSettingsPage(IWindowElement windowElement) : base(windowElement)
		{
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
		/// Gets the CDT registration status.
		/// </summary>
		/// <returns></returns>
		public CdtRegistrationStatus GetRegistrationStatus()
		{
			// gets the text.
			return GetRegistrationStatusText().Text.ToCdtRegistrationStatus();
        }

		/// <summary>
		/// Gets the selected primary line.
		/// </summary>
		/// <returns></returns>
		public string GetPrimaryLine()
		{
			// gets the text.
			return GetPrimaryLineComboBox().GetSelectedItem().Name;
        }

		/// <summary>
		/// Gets the primary line list.
		/// </summary>
		/// <returns></returns>
		public List<string> GetPrimaryLineList()
		{
			var combobox = GetPrimaryLineComboBox();

			// iterate all
			bool collapsed = combobox.IsCollapsed;

			if (collapsed)
				combobox.Expand();

			var primaryLines = combobox.GetItems().Select(line => line.Name).ToList();

			if (collapsed && combobox.IsExpanded)
				combobox.Collapse();

			return primaryLines;
        }

		/// <summary>
		/// Sets the primary list.
		/// </summary>
		/// <param name="selectedItem">The selected item.</param>
		public ICloudDialToneSettingsPage SetPrimaryLineList(string selectedItem)
		{
			// The combo box is expanded before selecting, and collapsed again only if it started
			// collapsed and is still open.
			var combobox = GetPrimaryLineComboBox();

			bool collapsed = combobox.IsCollapsed;

			if (collapsed)
				combobox.Expand();

			combobox.SelectItemByName(selectedItem);

			if (collapsed && combobox.IsExpanded)
				combobox.Collapse();

			// Returning the page lets setting calls be chained.
			return this;
        }

		/// <summary>
		/// Sets the Auto Hold state.
		/// </summary>
		/// <param name="enabled">if set to <c>true</c> Auto Hold is enabled.</param>
		public ICloudDialToneSettingsPage SetAutoHold(bool enabled)
		{
			SetToggleButton(GetAutoHoldToggleButton(), enabled);
			return this;
		}

		/// <summary>
		/// Sets the Outlook Search state.
		/// </summary>
		/// <param name="enabled">if set to <c>true</c> Outlook Search is enabled.</param>
		public ICloudDialToneSettingsPage SetOutlookSearch(bool enabled)
		{
			SetToggleButton(GetOutlookSearchToggleButton(), enabled);
			return this;
        }

		/// <summary>
		/// Gets the selected digit timer.
		/// </summary>
		/// <returns></returns>
		public string GetDigitTimer()
		{
			// gets the name.
			return GetDigitTimerComboBoxList().GetSelectedItem().Name;
        }

		/// <summary>
		/// Gets the digit timer list.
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
		/// Sets the digit timer list.
		/// </summary>
		/// <param name="selectedItem">The selected item.</param>
		public ICloudDialToneSettingsPage SetDigitTimer(string selectedItem)
		{
			var combobox = GetDigitTimerComboBoxList();

			bool collapsed = combobox.IsCollapsed;

			if (collapsed)
				combobox.Expand();

			combobox.SelectItemByName(selectedItem);

			if (collapsed && combobox.IsExpanded)
				combobox.Collapse();

			return this;
        }

        /// <summary>
        /// Gets the registration info for the line specified by the line number
        /// </summary>
        /// <param name="lineNumber">The Line Number.</param>
        /// <returns></returns>
        public CloudDialToneLineRegistration GetLineRegistration(string lineNumber)
        {
            var panel = GetLineRegistrationBase(lineNumber);

            // Only the status text is converted, into a LineRegistrationStatus, while the other
            // fields stay as shown text.
            return new CloudDialToneLineRegistration(
	            panel.GetRegistrationNumberText().Text, 
	            panel.GetRegistrationDirectInwardDialText().Text, 
	            panel.GetRegistrationNumberOfAppearanceText().Text,
	            panel.GetRegistrationStatusText().Text.ToLineRegistrationStatus());
        }

        private void SetToggleButton(IToggleButtonElement toggleButton, bool enabled)
        {
			// Clicking only on a mismatch makes repeated calls idempotent, because a click always
			// flips the state.
			if (toggleButton.Checked != enabled)
				toggleButton.Click();
		}
	}

    public class CloudDialToneLineRegistration
    {
	    public CloudDialToneLineRegistration(string number, string directInwardDial, string numberOfAppearances, LineRegistrationStatus status)
	    {
		    Number = number;
			DirectInwardDial = directInwardDial;
			NumberOfAppearances = numberOfAppearances;
			Status = status;
	    }

	    public string Number { get; set; }

		public string DirectInwardDial { get; set; }

		public string NumberOfAppearances { get; set; }

		public LineRegistrationStatus Status { get; set; }
    }
}
