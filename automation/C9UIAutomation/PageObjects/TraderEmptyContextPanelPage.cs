using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Represents the context menu for an empty trader button when the control is a Flat Panel.
    /// </summary>
    public class TraderEmptyContextPanelPage : TraderEmptyContextPanelPageBase, ITraderEmptyContextPanelPage
    {
        /// <summary>
        /// The page depends only on the window, so it finds the panel regardless of which empty
        /// button opened it.
        /// </summary>
        public TraderEmptyContextPanelPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        /// <summary>
        /// Select the button from the flat panel control
        /// </summary>
        public void SelectButton(string buttonLabel, int index = 0)
        {
            // Matches entries on the exact Name value, which is case sensitive. The index
            // parameter is not used, so it has no effect on which entry is chosen.
            GetAutoCompleteTextBox().Select(element => element.Name == buttonLabel);
        }

        /// <summary>
        /// Select the new destination page before adding hot buttons to a page.
        /// </summary>
        /// <param name="pageLabel">The destination page to add the remaining hot buttons to</param>
        public void AddRemainingLineApperancesToPage(string pageLabel)
        {
            // Select the new destination page before adding hot buttons to a page.
            SelectComboBoxItemByName(GetSelectPageForAdditionalLinesComboBox(), pageLabel);
        }
    }
}
