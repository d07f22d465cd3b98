using System.Windows.Input;
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.Settings.About
{
    /// <summary>
    /// Read-only about screen values plus navigation commands.
    /// </summary>
    public interface IAboutViewModel
    {
        ICommand PreviousCommand { get; set; }
        ICommand CloseFlyoutCommand { get; set; }

        /// <summary>
        /// Exposed so the view can show hub-related details.
        /// </summary>
        ICloudHubService CloudHubService { get; }
        string QuabeViaVersion { get; }
        string NativeAppBridgeVersion { get; }
        string Copyright { get; }
        string Company { get; }
    }
}
