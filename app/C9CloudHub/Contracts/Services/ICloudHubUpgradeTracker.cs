/*
 * Tracks a CloudHub firmware upgrade: callers set install progress for two LCDs and the CPU as
 * doubles, and read an integer overall progress, a tooltip and the upgrading flag.
 */
using C9CloudHub.Contracts.Device;

namespace C9CloudHub.Contracts.Services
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
