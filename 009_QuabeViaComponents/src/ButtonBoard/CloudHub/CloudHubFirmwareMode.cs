/*
 * Renders a single page onto device page 2 and ignores every other display update. Render builds
 * the page packet right away, then puts the sending work on the service's queue, so the device
 * list is read and packets are sent only when that queued action runs. If no regular devices are
 * found, the version-mismatched devices are used instead. Each packet goes to both virtual
 * controllers of each device. The other overrides are empty, and UpdateActivityItem always reports
 * no change.
 */
using System.Linq;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using MineTra.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubFirmwareMode : CloudHubModeBase
    {
        public override CloudHubMode Mode => CloudHubMode.Firmware;

        public override void Render(ICloudHubService cloudHubService, ICloudHubPage page)
        {
            var pagePacket = page.ToCloudHubPacket(cloudHubService);
            // This one packet object is built once, outside the queued action, and is sent
            // unchanged to every device.
            pagePacket.PageNumber = 2;

            cloudHubService.QueueService.Queue.Enqueue(() =>
            {
                // GetDevices is called a second time when it has entries. An empty result falls
                // back to GetVersionMismatchedDevices, so mismatched devices still receive the
                // page.
                var devices = cloudHubService.GetDevices().Any()
                    ? cloudHubService.GetDevices()
                    : cloudHubService.GetVersionMismatchedDevices();

                foreach (var device in devices)
                {
                    // Both controllers get the same packet, and the page packet goes out before
                    // any row packets.
                    device.SendToDevice(VirtualDevice.Controller0, pagePacket);
                    device.SendToDevice(VirtualDevice.Controller1, pagePacket);

                    // The packet list is requested again for each device, with null as the second
                    // argument.
                    foreach (var packetObj in page.GetAllUsbPackets(cloudHubService, null))
                    {
                        // Only SimpleCallWellUsbPacket and BlankRowPacket are forwarded. Any other
                        // packet type is skipped silently.
                        if (packetObj is SimpleCallWellUsbPacket packet)
                        {
                            packet.PageNumber = 2;
                            // Moves the row down by one, for example row 0 becomes 1. Because of
                            // the byte cast, row 255 wraps to 0.
                            packet.Row = (byte)(packet.Row + 1);

                            device.SendToDevice(VirtualDevice.Controller0, packet);
                            device.SendToDevice(VirtualDevice.Controller1, packet);
                        }
                        else if (packetObj is BlankRowPacket packet2)
                        {
                            packet2.PageNumber = 2;
                            // Blank rows get the same page number and the same one-row shift as
                            // call well rows.
                            packet2.Row = (byte)(packet2.Row + 1);

                            device.SendToDevice(VirtualDevice.Controller0, packet2);
                            device.SendToDevice(VirtualDevice.Controller1, packet2);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// This override and the ones after it do nothing, so changes in this mode never reach the
        /// devices through them.
        /// </summary>
        public override void UpdatePages(ICloudHubService cloudHubService, IPageCloudHubCache pageOne, bool disableModeChange = false) { }

        public override void UpdatePages(ICloudHubService cloudHubService, System.Collections.Generic.IList<IPageCloudHubCache> pages, IPageCloudHubCache pageOne, IPageCloudHubCache favoritePageCloudHubCache) { }

        public override void UpdateButton(ICloudHubService cloudHubService, IDialPadItem item, bool isCallWellAffected = false) { }

        public override void RefreshAll(ICloudHubService cloudHubService) { }

        public override void UpdateFloatViewport(ICloudHubService cloudHubService) { }

        public override void UpdateDefaultDevice(ICloudHubService cloudHubService, CallType callType, AudioDeviceTarget defaultDevice) { }

        public override void OnLoaded(ICloudHubService cloudHubService) { }

        public override void SetCallWell(ICloudHubService cloudHubService, DrameNix.Common.CallWell.ICallWellItem callWellItem) { }

        public override void UpdateCallWell(ICloudHubService cloudHubService, DrameNix.Common.CallWell.ICallWellItem callWellItem) { }

        public override void UpdateCallWell(ICloudHubService cloudHubService, ICloudHubCallWell callWellItem) { }

        public override void RepaintCurrentCallWell(ICloudHubService cloudHubService, ICloudHubCallWell callWellItem, CloudHubCallWellSyncResult syncResult) { }

        public override void UpdatePbxIsRegistered(ICloudHubService cloudHubService, bool isRegistered) { }

        public override void UpdateCdtIsRegistered(ICloudHubService cloudHubService, bool isRegistered) { }

        public override void PressFunctionButton(ICloudHubService cloudHubService, uint index, bool pressed) { }

        public override void RefreshPage(ICloudHubService cloudHubService, ICloudHubPage page, params CallType[] targetCallTypes) { }

        /// <summary>
        /// No float button changes are made in this mode, so it returns None whether the item is
        /// being added or removed.
        /// </summary>
        public override FloatButtonChangeMode UpdateActivityItem(ICloudHubService cloudHubService, IActivityDialPadItem item, bool isAdd) { return FloatButtonChangeMode.None; }

        public override void UpdateCallWellVolume(ICloudHubService cloudHubService, IDialPadItem item, int volume) { }

        public override void UpdateDeviceUsability(ICloudHubService cloudHubService, AudioDeviceTarget audioDeviceTarget) { }
    }
}
