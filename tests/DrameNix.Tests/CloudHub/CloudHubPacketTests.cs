using System.Linq;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Elements;
using C9UsbLibrary;
using C9UsbLibrary.Events;
using Xunit;

namespace DrameNix.Tests.CloudHub
{
    public class CloudHubPacketTests
    {
        [Fact]
        public void ACallWellRowGoesOutAsTwoHidReports()
        {
            var row = new RowUsbPacket(3)
            {
                LeftIcon = 7,
                Label = "DESK NY".GetBytes(15, true),
                BackgroundColor = 0x00FF0000,
                TextColor = 0x00FFFFFF
            };

            var bytes = row.ToBytes().ToArray();
            Assert.Equal(Constants.CallwellBytesSize, bytes.Length);
            Assert.Equal(new byte[] { 0x84, 1, 3, 7, 0, (byte)'D' }, bytes.Take(6));
            Assert.Equal(new byte[] { 0x00, 0x00, 0xFF, 0x00, 0xFF, 0xFF, 0xFF, 0x00 }, bytes.Skip(64));

            var reports = UsbPacketFramer.CreateFragments(bytes, 65, true);
            Assert.Equal(2, reports.Count);
            Assert.Equal(new byte[] { 0x00, 0x84, 1, 3 }, reports[0].Take(4));
            Assert.Equal(new byte[] { 0x00, 0x94, 0x00, 0x00, 0xFF }, reports[1].Take(5));
            Assert.Equal(65, reports[1].Length);
        }

        [Fact]
        public void TheFirmwareVersionReplyAnswersTheRegisterThatWasRead()
        {
            var request = new RegistrationInfoUsbPacket(CloudHubSettings.DeviceComponent.COMPONENT_COMMAND_INTERFACE, RegistrationInfoTypes.FirmwareVersion);
            Assert.Equal(new byte[] { 9, 0x81 }, request.ToBytes().Take(2));
            Assert.Equal(Constants.RegistrationBytesSize, request.ToBytes().Count());

            var reply = new DataReceivedArgs(new byte[] { 0x00, 0x09, 0x81, (byte)'1', (byte)'.', (byte)'2', 0, 0 }).ToPacket();
            Assert.Equal(CloudHubSettings.DeviceComponent.COMPONENT_COMMAND_INTERFACE, reply.Component);
            Assert.Equal(0x81u, reply.Packet.StatusEvent);
        }

        [Fact]
        public void AnEmptyBannerClearsTheBannerComponentWithNoIcon()
        {
            var bytes = new CloudHubBanner { Info = string.Empty }.ToCloudHubPacket().ToBytes().ToArray();

            Assert.Equal(Constants.BannerBytesSize, bytes.Length);
            Assert.Equal(new byte[] { (byte)CloudHubSettings.DeviceComponent.COMPONENT_BANNER, 0, 0 }, bytes.Take(3));
        }
    }
}
