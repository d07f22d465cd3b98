using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Represents the CloudHub Settings page of Trader.
    /// </summary>
    public class CloudHubSettingsPage : CloudHubSettingsPageBase, ICloudHubSettingsPage
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="CloudHubSettingsPage"/> class.
		/// </summary>
		/// <param name="windowElement">The Window element of Trader</param>
		public CloudHubSettingsPage(IWindowElement windowElement) : base(windowElement)
		{
        }

    }
}
