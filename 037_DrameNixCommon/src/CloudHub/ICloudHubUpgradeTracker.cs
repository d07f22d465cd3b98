/*
 * Tracks a CloudHub firmware upgrade. It holds three settable progress values as doubles, a
 * read-only overall progress as an int, a tooltip, and an Upgrading flag updated from
 * FirmwareStatus.
 */
using DrameNix.Common.DialPadState.CloudHub;

namespace DrameNix.Common.CloudHub
{
    public interface ICloudHubUpgradeTracker
    {
        int OverallInstallProgress { get; }

        double Lcd1InstallProgress { get; set; }
        double Lcd2InstallProgress { get; set; }
        double CpuInstallProgress { get; set; }

        string ToolTip { get; }

        bool Upgrading { get; set; }
        void UpdateCloudHubDisplay(FirmwareStatus progress, ICloudHubDeviceController controller);
        void UpdateIsRebooting();
    }
}
