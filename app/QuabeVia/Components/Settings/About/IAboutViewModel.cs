namespace QuabeVia.Components.Settings.About
{
    using System.Windows.Input;

    using C9CloudHub.Contracts.Services;

    /// <summary>
    /// About panel showing versions and ownership. Previous and CloseFlyout navigate away from it.
    /// </summary>
    public interface IAboutViewModel
    {
        ICommand PreviousCommand { get; set; }

        ICommand CloseFlyoutCommand { get; set; }

        ICloudHubService CloudHubService { get; }

        string QuabeViaVersion { get; }

        string QuabeViaVersionTitle { get; }

        string NativeAppBridgeVersion { get; }

        string Copyright { get; }

        string Company { get; }
    }
}
