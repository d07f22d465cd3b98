using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    using C9UIAutomation.Elements;

    using System;

    /// <summary>
    /// Represents a Common Settings page of Trader - identifies common controls on all Trader settings pages
    /// </summary>
    public class CommonSettingsPage : CommonSettingsPageBase
    {
        /// <summary>
		/// Initializes a new instance of the <see cref="CommonSettingsPage"/> class.
		/// </summary>
		/// <param name="windowElement">The Window element of Trader</param>
        public CommonSettingsPage(IWindowElement windowElement) : base(windowElement)
        {
        }


        /// <summary>
		/// Closes the current SettingsPage page
		/// </summary>
		public void Close()
        {
           // The button is polled until enabled, because invoking a disabled button would do
           // nothing and the page would stay open.
           var closeButton = GetCloseButton();

            // ensure Close Button is enabled
            if (Utils.IsTrueBeforeTimeOut(() => closeButton.Enabled) == false)
                throw new Exception("Close button is not enabled");
            
            // Closure is confirmed by waiting for the settings element to disappear, up to ten
            // seconds at 100 ms intervals.
            closeButton.Invoke();

            // Wait for the Settings page to be closed
            if (Utils.IsFalseBeforeTimeOut(() => TryLocateSettingsPageElement(out _), 10000, 100) == false)
                throw new Exception("Settings page did not close");
        }
    }
}
