/*
 * Checks a MulticastClient built over recording proxies: presses must subscribe its channel
 * through the broadcast service, and quick mute must drive the channel volume through the gateway.
 * Each dependency is a Calls proxy that only logs method names and arguments, so each test acts on
 * the client first and then reads the logs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using C9CallTypes.AudioBroadcast;
using C9CallTypes.AudioBroadcast.Contracts;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using MineTra.Contracts;
using Xunit;

namespace DrameNix.Tests.Calls
{
    public class BroadcastClientTests
    {
        /// <summary>Records every call; a Task-returning call completes at once.</summary>
        public class Calls : DispatchProxy
        {
            /// <summary>
            /// One entry per call, in call order, with the raw argument array; tests pick entries
            /// out by method name.
            /// </summary>
            public List<(string Name, object[] Args)> Log = new List<(string, object[])>();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                Log.Add((method.Name, args));
                // A plain Task return gets an already completed task, so awaited calls finish at
                // once; every other return type gets null.
                return method.ReturnType == typeof(Task) ? Task.CompletedTask : null;
            }
        }

        private static T Make<T>(out Calls calls)
        {
            var proxy = DispatchProxy.Create<T, Calls>();
            // DispatchProxy.Create builds a class derived from Calls, so the double cast reaches
            // the same object's Log while the caller uses it as T.
            calls = (Calls)(object)proxy;
            return proxy;
        }

        /// <summary>
        /// Only the broadcast service and gateway logs are handed back; the other four dependencies
        /// record into logs that are thrown away.
        /// </summary>
        private static MulticastClient Client(out Calls service, out Calls gateway) =>
            new MulticastClient(new BroadcastStream { ChannelId = "bc1", ChannelName = "News" },
                Make<IGatewayService>(out gateway), Make<IBroadcastService>(out service), Make<IAudioDeviceManager>(out _),
                Make<ICloudHubService>(out _), Make<IUIClickModeService>(out _), Make<ILogService>(out _));

        [Fact]
        public void PressingABroadcastSubscribesItsChannelOnTheChosenDeviceAndAKeyUpDoesNothing()
        {
            var client = Client(out var service, out _);

            // The next three calls should give exactly two SubscribeAsync entries: InvokeAction on
            // Microphone, and the true HardwarePress on its explicit LeftHandset. The false
            // HardwarePress in between adds none, and both HardwarePress calls return false.
            client.InvokeAction(AudioDeviceTarget.Microphone);
            Assert.False(client.HardwarePress(false, HardwareType.ButtonBoard));
            Assert.False(client.HardwarePress(true, HardwareType.ButtonBoard, audioDeviceTarget: AudioDeviceTarget.LeftHandset));

            var subscribed = service.Log.Where(c => c.Name == "SubscribeAsync").ToList();
            Assert.Equal(2, subscribed.Count);
            // The client passes itself as the first argument and the chosen device as the second.
            Assert.Same(client, subscribed[0].Args[0]);
            Assert.Equal(AudioDeviceTarget.Microphone, subscribed[0].Args[1]);
            Assert.Equal(AudioDeviceTarget.LeftHandset, subscribed[1].Args[1]);
            Assert.Equal("bc1", client.C9RefNum);
            Assert.Equal(CallType.AudioBroadcast, client.CallType);
        }

        [Fact]
        public void QuickMuteSilencesTheChannelAndUnmuteRestoresThePreviousVolume()
        {
            var client = Client(out _, out var gateway);

            // 35 is the volume that the second toggle must bring back after muting set it to 0.
            client.Volume = 35;
            client.ToggleMuteButtonVolumeCommand.Execute(null);
            Assert.True(client.IsButtonMuted);
            Assert.Equal(0, client.Volume);
            // Muting is sent to the gateway as the channel id "bc1" with volume 0.
            Assert.Equal(new object[] { "bc1", 0 }, gateway.Log.Last(c => c.Name == "SetChannelVolumeAsync").Args);

            client.ToggleMuteButtonVolumeCommand.Execute(null);
            Assert.Equal(35, client.Volume);
            Assert.False(client.IsButtonMuted);
        }
    }
}
