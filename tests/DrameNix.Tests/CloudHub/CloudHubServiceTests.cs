/*
 * Builds a real CloudHubService through reflection, passing real objects for constructor
 * parameters whose type matches an entry and fakes for all others. The first test plugs in a hub
 * before sign-in, reads the start screens and LEDs from the recorded sends, then shows one banner
 * twice. The second test turns the LEDs off and checks that the group lit by the left function key
 * goes dark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Modes;
using C9CloudHub.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Concurrency;
using DrameNix.Common.FunctionKeys;
using DrameNix.Tests.Components;
using Xunit;

namespace DrameNix.Tests.CloudHub
{
    public class CloudHubServiceTests
    {
        [Fact]
        public void AHubPluggedInBeforeSignInShowsTheLogoAndItsLedsAtRestAndARepeatedBannerWaitsOnceInItsLevelColours()
        {
            // The queue runs each job at once.
            var queue = Fake.Of<IConcurrentActionPriorityQueue>((name, args) =>
            {
                // Running each job inside Enqueue makes all queued hub work finish before
                // ConnectDevice returns, so the recorded calls can be read straight afterwards.
                if (name == "Enqueue") ((Action)args[0])();
                return name == "get_IsStarted" ? true : null;
            });
            var log = Fake.Of<ILogService>();
            var real = new Dictionary<Type, object>
            {
                [typeof(ILogService)] = log,
                [typeof(ICloudHubStorage)] = new CloudHubStorage(),
                [typeof(ICloudHubQueueService)] = new CloudHubQueueService(Fake.Of<IConcurrentActionQueueFactory>((n, a) => queue)),
                [typeof(ICloudHubModeFactory)] = new CloudHubModeFactory(log),
            };
            // Single requires exactly one constructor; each parameter gets the matching real
            // object, or Fake.Of<T> invoked with a null handler.
            var fakeOf = typeof(Fake).GetMethod(nameof(Fake.Of));
            var args = typeof(CloudHubService).GetConstructors().Single().GetParameters()
                .Select(p => real.TryGetValue(p.ParameterType, out var o) ? o : fakeOf.MakeGenericMethod(p.ParameterType).Invoke(null, new object[] { null }))
                .ToArray();
            var service = (CloudHubService)Activator.CreateInstance(typeof(CloudHubService), args);
            var hub = Fake.Of<ICloudHubDeviceController>();

            service.ConnectDevice(hub, CloudHubDeviceConnectMode.Insertion);

            var sent = Fake.CallsOf(hub).Where(c => c.Name == "SendToDevice").Select(c => c.Args).ToList();
            // The first two sends carry page packets for the two screens; the third carries the
            // LED packet as its first argument, with no screen before it.
            Assert.Equal(new object[] { VirtualDevice.DisplayTwo, VirtualDevice.DisplayOne }, sent.Take(2).Select(a => a[0]));
            Assert.All(sent.Take(2), a => Assert.Equal(0x80, ((PageUsbPacket)a[1]).Header));
            var leds = (LedUsbPacket)sent[2][0];
            // Handsets idle white, hold amber, all at full intensity.
            Assert.Equal(0x88, leds.Header);
            // Each colour is OR-ed with 0x1F000000, so full white reads 0x1FFFFFFF.
            Assert.Equal(0x1F000000u | 16777215u, leds.LeftHandset.Color);
            Assert.Equal(0x1F000000u | 15110669u, leds.Hold.Color);
            // Connecting a hub at insertion before sign-in still leaves AnyDeviceConnected false.
            Assert.False(service.AnyDeviceConnected);

            service.ShowBanner("Hub updated", NotificationLevel.Info);
            service.ShowBanner("Hub updated", NotificationLevel.Info);
            // The second identical banner is not stored again, so Storage.Banners holds one entry.
            var banner = Assert.Single(service.Storage.Banners);
            var packet = banner.ToCloudHubPacket();
            // The success icon (53) framed in the success colour, white on black.
            Assert.Equal((53, 5036388u, 16777215u, 0u), ((int)packet.Icon, packet.BorderColor, packet.TextColor, packet.BackgroundColor));
        }

        [Fact]
        public void TurningTheLedsOffAtLogOffDarkensALitFunctionKey()
        {
            var log = Fake.Of<ILogService>();
            var leftKey = Fake.Of<IFunctionKeyHandler>((name, args) => name == "get_State" ? FunctionState.On : null);
            var keys = Fake.Of<IFunctionKeyService>((name, args) => name == "get_LeftFunctionKey" ? leftKey : null);
            var real = new Dictionary<Type, object>
            {
                [typeof(IFunctionKeyService)] = keys,
                [typeof(ICloudHubStorage)] = new CloudHubStorage(),
                [typeof(ICloudHubModeFactory)] = new CloudHubModeFactory(log),
            };
            // The service is built the same way as above, and only its storage's LED element is
            // kept.
            var leds = ((CloudHubService)Activator.CreateInstance(typeof(CloudHubService), typeof(CloudHubService).GetConstructors().Single().GetParameters()
                .Select(p => real.TryGetValue(p.ParameterType, out var o) ? o : typeof(Fake).GetMethod(nameof(Fake.Of)).MakeGenericMethod(p.ParameterType).Invoke(null, new object[] { null }))
                .ToArray())).Storage.Leds;
            var off = 0x1F000000u | CloudHubSettings.Colors[CloudHubSettings.Color.BLACK];
            // With the left key On, Sync returns true and group one differs from black at full
            // intensity; TurnOff then brings it to that value.
            Assert.True(leds.Sync(null));
            Assert.NotEqual(off, leds.ToCloudHubPacket().GroupOne.Color);

            leds.TurnOff();

            Assert.Equal(off, leds.ToCloudHubPacket().GroupOne.Color);
        }
    }
}
