/*
 * Runs BroadcastService.SubscribeAsync for one MulticastClient and checks that the client ends
 * joined, with Subscribed set and Subscribing cleared. The service and the client share one
 * gateway fake whose only answer is a successful listen-only connect, and the client is placed in
 * service.Clients before subscribing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using C9CallTypes.AudioBroadcast;
using C9CallTypes.AudioBroadcast.Contracts;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using DrameNix.Tests.Components;
using MineTra.Contracts;
using Prism.Ioc;
using QuabeVia.Components.Broadcast;
using Xunit;

namespace DrameNix.Tests.Calls
{
    public class BroadcastServiceTests
    {
        [Fact]
        public async Task AChannelJoinedWhileTheVolumePollingIsStoppedEndsJoined()
        {
            // The application size service (null here) loads WPF and is only kept by the service.
            var gateway = Fake.Of<IGatewayService>((name, args) => name == "ConnectListenOnlyMulticastChAsync" ? Task.FromResult(true) : null);
            var service = new BroadcastService(Fake.Of<ILogService>(), Fake.Of<ITaskFactory>(), gateway, Fake.Of<IRestCallService>(),
                Fake.Of<IUserPreferenceCacheService>(), Fake.Of<INetworkConnectivityService>(), null,
                Fake.Of<IAudioDeviceManager>(), Fake.Of<ICloudHubService>(), Fake.Of<INotificationService>(),
                Fake.Of<IUIClickModeService>(), Fake.Of<IContainerProvider>());
            var client = new MulticastClient(new BroadcastStream { ChannelId = "bc1", ChannelName = "News" }, gateway, service,
                Fake.Of<IAudioDeviceManager>(), Fake.Of<ICloudHubService>(), Fake.Of<IUIClickModeService>(), Fake.Of<ILogService>());
            // The service is given its client list before the subscribe, with the same client
            // object that is then subscribed.
            service.Clients = new List<IMulticastClient> { client };

            await service.SubscribeAsync(client, AudioDeviceTarget.Microphone);

            // Both flags are checked so that a join left half done (still Subscribing) also fails
            // the test.
            Assert.True(client.Subscribed);
            Assert.False(client.Subscribing);
        }
    }
}
