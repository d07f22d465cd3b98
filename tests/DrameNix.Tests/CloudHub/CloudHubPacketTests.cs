/*
 * Tests how CloudHub packets are built as bytes and how hub elements send them. The first three
 * tests build single packets directly and check their byte layout and length, and the split of a
 * row into two HID reports. The intercom test checks that a button cache reports participants
 * already present when it is created. The last test drives the current mode against a faked hub
 * controller. It then reads back every SendToDevice call to check page headers, button colours and
 * the banner.
 */
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.Intercom;
using C9CallTypes.RingDown;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements;
using C9CloudHub.Elements.Buttons;
using C9CloudHub.Modes;
using C9CloudHub.Services;
using C9Logging.Contracts;
using C9StateMachine;
using C9UsbLibrary;
using C9UsbLibrary.Events;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState;
using DrameNix.Tests.Components;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using Xunit;

namespace DrameNix.Tests.CloudHub
{
    public class CloudHubPacketTests
    {
        [Fact]
        public void ACallWellRowGoesOutAsTwoHidReports()
        {
            // Row 3 with left icon 7; the label is given as 15 bytes.
            var row = new RowUsbPacket(3)
            {
                LeftIcon = 7,
                Label = "DESK NY".GetBytes(15, true),
                BackgroundColor = 0x00FF0000,
                TextColor = 0x00FFFFFF
            };

            var bytes = row.ToBytes().ToArray();
            Assert.Equal(Constants.CallwellBytesSize, bytes.Length);
            // Byte 2 carries the row number 3, byte 3 the left icon 7, and byte 5 the first label
            // letter 'D'.
            Assert.Equal(new byte[] { 0x84, 1, 3, 7, 0, (byte)'D' }, bytes.Take(6));
            // Colours are written low byte first: background 0x00FF0000 becomes 00 00 FF 00 and
            // text 0x00FFFFFF becomes FF FF FF 00.
            Assert.Equal(new byte[] { 0x00, 0x00, 0xFF, 0x00, 0xFF, 0xFF, 0xFF, 0x00 }, bytes.Skip(64));

            // With 65-byte reports, the first report is a 0x00 byte followed by the first 64
            // packet bytes. The second report is 0x00, then 0x94, then the packet from byte 64 on,
            // and it still has 65 bytes.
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

            // The reply starts with a leading 0x00 and then repeats the two request bytes 9 and
            // 0x81, followed by the version text "1.2". Parsing it must give back the same
            // component and register.
            var reply = new DataReceivedArgs(new byte[] { 0x00, 0x09, 0x81, (byte)'1', (byte)'.', (byte)'2', 0, 0 }).ToPacket();
            Assert.Equal(CloudHubSettings.DeviceComponent.COMPONENT_COMMAND_INTERFACE, reply.Component);
            Assert.Equal(0x81u, reply.Packet.StatusEvent);
        }

        [Fact]
        public void AnEmptyBannerClearsTheBannerComponentWithNoIcon()
        {
            // An empty Info still yields a full-size banner packet whose bytes after the component
            // id are zero.
            var bytes = new CloudHubBanner { Info = string.Empty }.ToCloudHubPacket().ToBytes().ToArray();

            Assert.Equal(Constants.BannerBytesSize, bytes.Length);
            Assert.Equal(new byte[] { (byte)CloudHubSettings.DeviceComponent.COMPONENT_BANNER, 0, 0 }, bytes.Take(3));
        }

        [Fact]
        public void AnIntercomKeyCachedDuringACallReportsItsParticipantsAtTheFirstSync()
        {
            var intercom = Fake.Build<IntercomViewModel>();
            intercom.InitializeUserInterface(new UserInfo(), new ButtonArr { C9RefNum = "icm1" });
            // The participant is added before the cache exists, so only the cache's first Sync can
            // report it.
            intercom.Participants.Add(new Session { Unamef = "bob", FirstName = "Bob", Uname = "Brown" });
            var cache = new IntercomCloudHubButtonCache(intercom, null);

            cache.Sync(null);

            Assert.Equal("Bob", Assert.Single(cache.Participants).Value.FirstName);
        }

        [Fact]
        public void APageOfRingDownKeysDrawsEachCallStateUnderItsHeaderAndABannerShowsOnTheFavouritesScreen()
        {
            var storage = new CloudHubStorage();
            // Ring-down keys are drawn for the left handset by default.
            storage.DefaultDeviceLookUp[CallType.RingDown] = AudioDeviceTarget.LeftHandset;
            var hub = Fake.Of<ICloudHubDeviceController>();
            var modes = new CloudHubModeFactory(Fake.Of<ILogService>());
            var service = Fake.Of<ICloudHubService>((name, args) => name switch
            {
                "get_Storage" => storage,
                "get_ModeFactory" => modes,
                "GetDevices" => new[] { hub },
                "IsDeviceReady" => true,
                _ => null
            });
            // Init ties the mode factory to the service fake before CurrentMode is used.
            modes.Init(service);
            // Eight states, each drawn by a ring-down button cache looked up by its own fake key;
            // the page lists these eight keys and then eight blanks.
            var states = new[] { RingDownState.Offline, RingDownState.Idle, RingDownState.URing, RingDownState.IRing, RingDownState.IHold, RingDownState.UHold, RingDownState.UBusy, RingDownState.PRing };
            var keys = new List<IDialPadItem>();
            foreach (var state in states)
            {
                var key = Fake.Of<IDialPadItem>();
                storage.ButtonLookUp[key] = new RingDownCloudHubButtonCache(null) { ConnectionState = state, ButtonLabel = "NY DESK", ButtonContent = string.Empty };
                keys.Add(key);
            }
            var page = Fake.Of<IPageCloudHubCache>((name, args) => name == "get_DisplayName" ? "Rates" : name == "get_Items" ? keys.Concat(Enumerable.Repeat(BlankDialPadItem.Instance, 8)).ToList() : null);
            var blanks = Enumerable.Repeat<IDialPadItem>(BlankDialPadItem.Instance, 14).ToList();
            // Favourites are fourteen blanks, so only the header and the banner are sent to the
            // second screen.
            var favourites = Fake.Of<IFavoritePageCloudHubCache>((name, args) => name == "get_DisplayName" ? "Favorites" : name is "get_Items" or "get_DefinitionItems" ? blanks : null);

            // The pages of a login, then a warning.
            modes.CurrentMode.UpdatePages(service, new List<IPageCloudHubCache> { page }, page, favourites);
            modes.CurrentMode.SetBanner(service, new CloudHubBanner { Info = "Hub updated", Level = NotificationLevel.Warning });

            // Each SendToDevice call made to the hub fake is recorded with its screen and packet,
            // in the order sent.
            var sent = Fake.CallsOf(hub).Where(c => c.Name == "SendToDevice").Select(c => (Screen: (VirtualDevice)c.Args[0], Packet: c.Args[1])).ToList();
            // Both page headers in white on pure black.
            Assert.Equal(new[] { ("RATES", VirtualDevice.DisplayOne), ("FAVORITES", VirtualDevice.DisplayTwo) },
                sent.Where(p => p.Packet is PageUsbPacket).Select(p => (System.Text.Encoding.ASCII.GetString(((PageUsbPacket)p.Packet).Title).TrimEnd('\0', ' '), p.Screen)));
            Assert.All(sent.Select(p => p.Packet).OfType<PageUsbPacket>(), h => Assert.Equal((0xFFFFFFu, 0u), (h.TextColor, h.BackgroundColor)));
            // Offline black, idle dodger blue, ringing orange, calling out turquoise, held green, held
            // elsewhere red, busy and pre-ringing yellow; offline text dark grey.
            var drawn = sent.Where(p => p.Screen == VirtualDevice.DisplayOne).Select(p => p.Packet).OfType<ButtonUsbPacket>().Take(states.Length).ToList();
            Assert.Equal(new uint[] { 0x000000, 0x1E90FF, 0xFFA500, 0x40E0D0, 0x008000, 0xFF0000, 0xFFFF00, 0xFFFF00 }, drawn.Select(b => b.BackgroundColor));
            // Busy and pre-ringing share a yellow background; only their borders differ (0xFFFF00
            // and 0xFFFFC0).
            Assert.Equal(new uint[] { 0x808080, 0x00008B, 0xFFD280, 0xA0F0E8, 0x80BF80, 0xFF8080, 0xFFFF00, 0xFFFFC0 }, drawn.Select(b => b.BorderColor));
            Assert.Equal(0xA9A9A9u, drawn[0].TextColor);
            // Exactly one banner is sent, on the favourites screen, with its border colour given
            // in decimal.
            var banner = Assert.Single(sent, p => p.Packet is BannerUsbPacket);
            Assert.Equal(VirtualDevice.DisplayTwo, banner.Screen);
            Assert.Equal((16756992u, 0u), (((BannerUsbPacket)banner.Packet).BorderColor, ((BannerUsbPacket)banner.Packet).BackgroundColor));
        }
    }
}
