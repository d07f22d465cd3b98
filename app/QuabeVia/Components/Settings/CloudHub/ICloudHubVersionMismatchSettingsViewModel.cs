/*
 * Declares a selectable view model with an upgrade command, a settable device controller, current
 * and needed firmware version strings, and a flag for a failed version read.
 */
using System.Windows.Input;
using C9CloudHub.Contracts.Device;

namespace QuabeVia.Components.Settings.CloudHub
{
    public interface ICloudHubVersionMismatchSettingsViewModel : ISelectableViewModel
    {
        ICommand UpgradeCloudhubCommand { get; }

        ICloudHubDeviceController DeviceController { get; set; }

        string CurrentFirmwareVersion { get; set; }

        string NeededFirmwareVersion { get; set; }

        bool VersionRetrieveError { get; set; }
    }
}
