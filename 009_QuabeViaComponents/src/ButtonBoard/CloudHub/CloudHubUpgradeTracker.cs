/*
 * Drives the cloud hub's firmware-update screens and exposes update progress as bindable
 * properties. On first use, UpdateCloudHubDisplay resolves the cloud hub service from the
 * container and builds one firmware-mode page. Each call rewrites the page's status rows for the
 * given FirmwareStatus and sends the page packet and its row packets to both LCDs as page 2. Each
 * of the three per-part progress setters recomputes an integer overall percentage and a multi-line
 * tooltip. Turning Upgrading off zeroes all three. Change notification comes from Prism's
 * BindableBase.SetProperty, which returns whether the value changed.
 */
using System;
using System.Linq;
using DrameNix.Common;
using DrameNix.Common.CloudHub;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using Prism.Ioc;
using Prism.Mvvm;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubUpgradeTracker : BindableBase, ICloudHubUpgradeTracker
    {
        private readonly IContainerProvider _container;

        public CloudHubUpgradeTracker(IContainerProvider container)
        {
            _container = container;
            _upgrading = false;
            ToolTip = "Starting update...";
        }

        private int _overallInstallProgress;
        private double _lcd1InstallProgress;
        private double _lcd2InstallProgress;
        private double _cpuInstallProgress;
        private string _currentDevice;
        private bool _upgrading;
        private string _toolTip;
        /// <summary>
        /// Null until the first UpdateCloudHubDisplay call. Its null check also decides when _page
        /// is built, so both fields are set together.
        /// </summary>
        private ICloudHubService _cloudHubService;
        private CloudHubFirmwareModePage _page;

        /// <summary>
        /// Skips the first six rows and writes into the seventh and eighth. A row of another type
        /// is skipped, and fewer than eight rows makes the indexing throw.
        /// </summary>
        private void UpdateMessage(FirmwareStatusLevel buttonOneLevel, string buttonOneMessage, FirmwareStatusLevel buttonTwoLevel, string buttonTwoMessage)
        {
            var list = _page.Rows.Skip(6).ToList();

            var rowOne = list[0] as CloudHubFirmwareModeCallWellPageRow;
            var rowTwo = list[1] as CloudHubFirmwareModeCallWellPageRow;

            rowOne?.UpdateRow(buttonOneLevel, buttonOneMessage);
            rowTwo?.UpdateRow(buttonTwoLevel, buttonTwoMessage);
        }

        /// <summary>
        /// The first row carries the version line, separate from the two status rows written by
        /// UpdateMessage.
        /// </summary>
        private void UpdateTargetMessage(FirmwareStatusLevel buttonOneLevel, string buttonOneMessage)
        {
            (_page.Rows.FirstOrDefault() as CloudHubFirmwareModeCallWellPageRow)?.UpdateRow(buttonOneLevel, buttonOneMessage);
        }

        /// <summary>
        /// Any status not handled below leaves the rows as they were, but the page is still resent
        /// to both screens.
        /// </summary>
        public void UpdateCloudHubDisplay(FirmwareStatus progress, ICloudHubDeviceController controller)
        {
            if (_cloudHubService == null)
            {
                _cloudHubService = _container.Resolve<ICloudHubService>();

                _page = new CloudHubFirmwareModePage(_cloudHubService);
            }

            switch (progress)
            {
                case FirmwareStatus.InProgress:
                    {
                        // InProgress and Done rewrite the version line as well. Starting,
                        // Rebooting and Flashing change only the two status rows.
                        UpdateTargetMessage(FirmwareStatusLevel.Info, "Dalmemex Version " + _cloudHubService.CloudHubFirmwareVersion);
                        UpdateMessage(FirmwareStatusLevel.Alert, $"Firmware Update", FirmwareStatusLevel.Alert, "DO NOT UNPLUG");
                    }
                    break;
                case FirmwareStatus.Starting:
                case FirmwareStatus.Rebooting:
                case FirmwareStatus.Flashing:
                    {
                        UpdateMessage(FirmwareStatusLevel.Alert, $"Firmware Update", FirmwareStatusLevel.Alert, "Do NOT Unplug");
                    }
                    break;
                case FirmwareStatus.Done:
                    {
                        UpdateTargetMessage(FirmwareStatusLevel.Info, "Dalmemex Version " + _cloudHubService.CloudHubFirmwareVersion);
                        // Done blanks the first status row and shows the completion text in the
                        // second.
                        UpdateMessage(FirmwareStatusLevel.None, "", FirmwareStatusLevel.Info, "Complete");
                    }
                    break;
                case FirmwareStatus.Unusable:
                    UpdateMessage(FirmwareStatusLevel.None, string.Empty, FirmwareStatusLevel.Alert, "Device is unusable");
                    break;

                default:
                    break;
            }

            // The same page packet, forced to page 2, goes to both screens.
            var pageUsbPacket = _page.ToCloudHubPacket(_cloudHubService);

            pageUsbPacket.PageNumber = 2;

            controller.SendToDevice(VirtualDevice.Lcd1, pageUsbPacket);
            controller.SendToDevice(VirtualDevice.Lcd2, pageUsbPacket);
            
            // Only call-well row and blank-row packets are forwarded; any other packet type is
            // dropped. Each row number is raised by one before sending, so a row built as 3 is
            // shown as row 4 on both screens.
            foreach (var packet in _page.GetAllUsbPackets(_cloudHubService))
            {
                switch (packet)
                {
                    case SimpleCallWellUsbPacket simpleCallWellPacket:
                        {
                            var simplePacket = simpleCallWellPacket;
                            simplePacket.PageNumber = 2;
                            simplePacket.Row += 1;
                            controller.SendToDevice(VirtualDevice.Lcd1, simplePacket);
                            controller.SendToDevice(VirtualDevice.Lcd2, simplePacket);
                        }
                        break;
                    case BlankRowPacket blankRowPacket:
                        {
                            var blankPacket = blankRowPacket;
                            blankPacket.PageNumber = 2;
                            blankPacket.Row += 1;
                            controller.SendToDevice(VirtualDevice.Lcd1, blankPacket);
                            controller.SendToDevice(VirtualDevice.Lcd2, blankPacket);
                        }
                        break;
                }
            }
                      
        }

        /// <summary>
        /// Changes only the tooltip; progress values and Upgrading stay as they are.
        /// </summary>
        public void UpdateIsRebooting()
        {
            ToolTip = "Device Rebooting...";
        }


        public int OverallInstallProgress
        {
            get => _overallInstallProgress;
            private set => SetProperty(ref _overallInstallProgress, value);
        }

        /// <summary>
        /// Example: LCD1 100, LCD2 100, CPU 50 gives 250 / 3 = 83.33, which is stored as 83.
        /// Math.Round's default rounds exact halves to even. The tooltip shows each part with N0
        /// formatting.
        /// </summary>
        private void SetOverallProgress()
        {
            OverallInstallProgress = (int)Math.Round((Lcd1InstallProgress + Lcd2InstallProgress + CpuInstallProgress) / 3);
            ToolTip = $"LCD1 Progress: {_lcd1InstallProgress:N0}% \nLCD2 Progress: {_lcd2InstallProgress:N0}% \nCPU Progress: {_cpuInstallProgress:N0}% \nOverall Progress: {OverallInstallProgress}%";
        }

        public double Lcd1InstallProgress
        {
            get => _lcd1InstallProgress;
            set
            {
                // The overall value is recomputed only when SetProperty reports a real change.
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
                // Only a change to false resets progress. Each reset triggers SetOverallProgress,
                // so the overall value and tooltip end at 0. Setting true keeps the old values.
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
