/*
 * Tracks a firmware upgrade in two ways. It draws a firmware-mode page onto both displays as
 * status changes arrive, and it keeps bindable progress values for LCD1, LCD2 and the CPU whose
 * mean becomes the overall progress and tooltip text. The cloud hub service and the page are
 * resolved lazily on the first display update, so the row-updating helpers depend on that call
 * having happened. Setting Upgrading to false zeroes the three progress values, which recomputes
 * the overall figures.
 */
namespace C9CloudHub.Services
{
    using System;
    using System.Linq;
    using Contracts;
    using Contracts.Device;
    using Contracts.Packets;
    using Contracts.Services;
    using Elements.Page;
    using Prism.Ioc;
    using Prism.Mvvm;

    public class CloudHubUpgradeTracker : BindableBase, ICloudHubUpgradeTracker
    {
        /// <summary>
        /// This field is null until the first UpdateCloudHubDisplay call, which fills it together
        /// with _page.
        /// </summary>
        private ICloudHubService _cloudHubService;
        private double _cpuInstallProgress;
        private string _currentDevice;
        private double _lcd1InstallProgress;
        private double _lcd2InstallProgress;
        private int _overallInstallProgress;
        /// <summary>
        /// The page is built once and reused, so row messages set by one status remain on later
        /// calls unless overwritten.
        /// </summary>
        private CloudHubFirmwareModePage _page;
        private string _toolTip;
        private bool _upgrading = false;
        private readonly IContainerProvider _container;

        /// <summary>
        ///     Added IContainerProvider to constructor.
        /// </summary>
        /// <param name="container">The container.</param>
        public CloudHubUpgradeTracker(IContainerProvider container)
        {
            _container = container;
            // The text is set through the property, so binding targets get a change notification
            // for the starting text.
            ToolTip = "Starting update...";
        }

        ///<summary>
        /// Updates the messages of the two call wells.
        /// </summary>
        /// <param name="buttonOneLevel">The button one level.</param>
        /// <param name="buttonOneMessage">The button one message.</param>
        /// <param name="buttonTwoLevel">The button two level.</param>
        /// <param name="buttonTwoMessage">The button two message.</param>
        private void UpdateMessage(
            FirmwareStatusLevel buttonOneLevel,
            string buttonOneMessage,
            FirmwareStatusLevel buttonTwoLevel,
            string buttonTwoMessage)
        {
            // Skipping six rows makes the page's seventh and eighth rows the two call wells. The
            // page needs at least eight rows, or the indexing below throws. Rows of another type
            // become null and are skipped by the null-conditional calls.
            var rows = _page.Rows.Skip(6).ToList();
            var callWell2Index = 0;
            var callWellOne = rows[callWell2Index] as CloudHubFirmwareModeCallWellPageRow;
            var callWellTwo = rows[callWell2Index + 1] as CloudHubFirmwareModeCallWellPageRow;

            callWellOne?.UpdateRow(buttonOneLevel, buttonOneMessage);
            callWellTwo?.UpdateRow(buttonTwoLevel, buttonTwoMessage);
        }

        private void UpdateTargetMessage(
            FirmwareStatusLevel buttonOneLevel,
            string buttonOneMessage)
        {
            // Only the page's first row is touched, and only when it is a call well row. Otherwise
            // the message is dropped.
            if (_page.Rows.FirstOrDefault() is CloudHubFirmwareModeCallWellPageRow callWellOne)
            {
                callWellOne.UpdateRow(buttonOneLevel, buttonOneMessage);
            }
        }

        /// <summary>
        /// Updates the cloud hub display.
        /// Added container resolve.
        /// </summary>
        /// <param name="progress">The progress.</param>
        /// <param name="controller">The controller</param>
        public void UpdateCloudHubDisplay(
            FirmwareStatus progress,
            ICloudHubDeviceController controller)
        {
            // The first call resolves the service from the container and builds the page. Later
            // calls reuse both.
            if (_cloudHubService == null)
            {
                _cloudHubService = _container.Resolve<ICloudHubService>();
                _page = new CloudHubFirmwareModePage(_cloudHubService);
            }

            // Statuses other than the ones listed change no rows, but the page is still sent to
            // both displays below.
            switch (progress)
            {
                case FirmwareStatus.Begin:
                    {
                        UpdateTargetMessage(
                        FirmwareStatusLevel.Info,
                        $"Dalmemex Version {_cloudHubService.CloudHubFirmwareVersion}");
                        UpdateMessage(
                        FirmwareStatusLevel.Alert,
                        "Firmware Update",
                        FirmwareStatusLevel.Alert,
                        "DO NOT UNPLUG");
                        break;
                    }

                // All three download statuses show the same pair of messages and leave the target
                // row as the last status set it.
                case FirmwareStatus.DownloadEthernet:
                case FirmwareStatus.DownloadSerial:
                case FirmwareStatus.DownloadAssets:
                    {
                        UpdateMessage(
                        FirmwareStatusLevel.Alert,
                        "Firmware Update",
                        FirmwareStatusLevel.Alert,
                        "Do NOT Unplug");
                        break;
                    }

                // Completed clears the first call well to an empty message with level None and
                // shows the completion on the second.
                case FirmwareStatus.Completed:
                    {
                        UpdateTargetMessage(
                        FirmwareStatusLevel.Info,
                        $"Dalmemex Version {_cloudHubService.CloudHubFirmwareVersion}");
                        UpdateMessage(
                        FirmwareStatusLevel.None,
                        string.Empty,
                        FirmwareStatusLevel.Info,
                        "Complete");
                        break;
                    }

                // Unusable leaves the target row unchanged and overwrites both call wells.
                case FirmwareStatus.Unusable:
                    {
                        UpdateMessage(
                        FirmwareStatusLevel.None,
                        string.Empty,
                        FirmwareStatusLevel.Alert,
                        "Device is unusable");
                        break;
                    }
            }

            // Send the firmware page to both tabs on LCD1
            var pagePacket = _page.ToCloudHubPacket(_cloudHubService);

            // Set the page number to 2 to force the lcd to switch to this page regardless of what mode is currently on
            pagePacket.PageNumber = 2;
            // The same packet object, with its page number set to 2, goes to both virtual
            // displays.
            controller.SendToDevice(VirtualDevice.DisplayOne, pagePacket);
            controller.SendToDevice(VirtualDevice.DisplayTwo, pagePacket);

            // Send each packet on this page to both tabs on LCD1
            foreach (var packet in _page.GetAllUsbPackets(_cloudHubService))
            {
                // Only call well and blank row packets are sent, and each is moved one row down.
                // For example, row 0 becomes 1. The byte cast wraps 255 to 0.
                if (packet is SimpleCallWellUsbPacket callWellPacket)
                {
                    callWellPacket.PageNumber = 2;
                    callWellPacket.Row = (byte)(callWellPacket.Row + 1);
                    controller.SendToDevice(VirtualDevice.DisplayOne, callWellPacket);
                    controller.SendToDevice(VirtualDevice.DisplayTwo, callWellPacket);
                }

                if (packet is BlankRowPacket blankRowPacket)
                {
                    blankRowPacket.PageNumber = 2;
                    blankRowPacket.Row = (byte)(blankRowPacket.Row + 1);
                    controller.SendToDevice(VirtualDevice.DisplayOne, blankRowPacket);
                    controller.SendToDevice(VirtualDevice.DisplayTwo, blankRowPacket);
                }
            }
        }

        /// <summary>
        /// Only the tooltip changes here. Progress values and the Upgrading flag are left as they
        /// are.
        /// </summary>
        public void UpdateIsRebooting()
        {
            ToolTip = "Device Rebooting...";
        }

        /// <summary>
        /// The setter is private, so the overall figure is only written by SetOverallProgress.
        /// </summary>
        public int OverallInstallProgress
        {
            get => _overallInstallProgress;
            private set => SetProperty(ref _overallInstallProgress, value);
        }

        /// <summary>
        /// Math.Round uses its default midpoint-to-even rounding. For example, 100, 100 and 50 give
        /// a mean of 83.33, which becomes 83, and a mean of 2.5 becomes 2. The tooltip formats each
        /// component with N0.
        /// </summary>
        private void SetOverallProgress()
        {
            var meanProgress = (Lcd1InstallProgress + Lcd2InstallProgress + CpuInstallProgress) / 3;
            OverallInstallProgress = (int)Math.Round(meanProgress);
            ToolTip = $"LCD1 Progress: {_lcd1InstallProgress:N0}% \n"
                      + $"LCD2 Progress: {_lcd2InstallProgress:N0}% \n"
                      + $"CPU Progress: {_cpuInstallProgress:N0}% \n"
                      + $"Overall Progress: {OverallInstallProgress}%";
        }

        public double Lcd1InstallProgress
        {
            get => _lcd1InstallProgress;
            set
            {
                // SetProperty returns true only when the value changed, so setting the same value
                // does not recompute the overall figures or tooltip.
                if (SetProperty(ref _lcd1InstallProgress, value))
                {
                    SetOverallProgress();
                }
            }
        }

        public double Lcd2InstallProgress
        {
            get => _lcd2InstallProgress;
            set
            {
                if (SetProperty(ref _lcd2InstallProgress, value))
                {
                    SetOverallProgress();
                }
            }
        }

        public double CpuInstallProgress
        {
            get => _cpuInstallProgress;
            set
            {
                if (SetProperty(ref _cpuInstallProgress, value))
                {
                    SetOverallProgress();
                }
            }
        }

        /// <summary>
        /// Any caller can overwrite this text, and it is replaced on the next recompute.
        /// </summary>
        public string ToolTip
        {
            get => _toolTip;
            set => SetProperty(ref _toolTip, value);
        }

        public bool Upgrading
        {
            get => _upgrading;
            set
            {
                // Zeroing happens only when Upgrading actually changes to false. Each nonzero
                // component triggers a recompute, so overall progress ends at 0. If all three are
                // already 0, the tooltip keeps its last text.
                if (SetProperty(ref _upgrading, value) && !value)
                {
                    Lcd1InstallProgress = 0;
                    Lcd2InstallProgress = 0;
                    CpuInstallProgress = 0;
                }
            }
        }
    }
}
