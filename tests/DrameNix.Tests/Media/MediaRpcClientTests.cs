/*
 * Runs a real gRPC server in the test process on a free local port, serving the Engine fake of the
 * WelvoBex service, and points a C9MediaClient built on a C9RpcClient at it. Engine records every
 * authentication token and device query it receives, and answers with a fixed 16-byte token and a
 * fixed list of two devices. Started returns the engine, the awaited result of client.Start with a
 * user token, and the client.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using Dalmemex;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Concurrency;
using DrameNix.Tests.Pbx;
using gRpcC9Lib;
using Grpc.Core;
using MineTra.Components.Gateway;
using MineTra.Components.Gateway.gRpc;
using Xunit;

namespace DrameNix.Tests.Media
{
    // The media client over the engine's gRPC contract (WelvoBex), against an engine served in this process.
    public class MediaRpcClientTests
    {
        private class Engine : WelvoBex.WelvoBexBase
        {
            /// <summary>
            /// Raw bytes of each Authenticate request's token, in arrival order.
            /// </summary>
            public readonly List<byte[]> Tokens = new List<byte[]>();
            /// <summary>
            /// The IsInput flag of each GetAudioDevices request.
            /// </summary>
            public readonly List<bool> Asked = new List<bool>();

            public override Task<Token> Authenticate(Token request, ServerCallContext context)
            {
                Tokens.Add(request.Token_.ToByteArray());
                return Task.FromResult(new Token { Token_ = Google.Protobuf.ByteString.CopyFrom(new byte[16]) });
            }

            public override Task<AudioDevices> GetAudioDevices(AudioDeviceProps request, ServerCallContext context)
            {
                Asked.Add(request.IsInput);
                // Names and Guids are parallel lists, so each device takes its name and its id
                // from the same position.
                return Task.FromResult(new AudioDevices { Names = { "Headset", "Speakers" }, Guids = { "{1}", "{2}" } });
            }
        }

        private static C9MediaClient Client(int port)
        {
            var tasks = new TplTaskFactory();
            var rpc = new C9RpcClient(CallManagerTests.Fake.Of<ILogService>(), tasks, new global::Prism.Events.EventAggregator(),
                CallManagerTests.Fake.Of<IAesUtilities>(), CallManagerTests.Fake.Of<IApplicationSettingsCacheService>(),
                CallManagerTests.Fake.Of<IUserPreferenceCacheService>(), CallManagerTests.Fake.Of<IUserInfoCacheService>(),
                CallManagerTests.Fake.Of<IRecordingLocationService>(), CallManagerTests.Fake.Of<IProxyAdapter>());
            var client = new C9MediaClient(rpc, tasks);
            client.Init("127.0.0.1", port.ToString());
            return client;
        }

        private static async Task<(Engine, bool, C9MediaClient)> Started()
        {
            var engine = new Engine();
            // PickUnused lets the server choose a free port, which is read back from BoundPort
            // after Start.
            var server = new Server { Services = { WelvoBex.BindService(engine) }, Ports = { new ServerPort("127.0.0.1", ServerPort.PickUnused, ServerCredentials.Insecure) } };
            server.Start();
            var client = Client(server.Ports.First().BoundPort);
            // Start is awaited here, so the client has finished all its tries before a test reads
            // the engine's lists.
            return (engine, await client.Start("user-token", new CancellationTokenSource(), false), client);
        }

        [Fact]
        public async Task TheEnginesAudioDevicesComeBackAsDevicesWithTheirIds()
        {
            var (engine, _, client) = await Started();

            var devices = client.GetAudioDevices(true);

            Assert.Equal(new[] { true }, engine.Asked);
            Assert.Equal(new[] { ("{1}", "Headset"), ("{2}", "Speakers") }, devices.Select(d => (d.Guid, d.Name)));
        }

        [Fact]
        public async Task TheTokenGoesEncryptedAndAnEngineThatCannotAnswerWithTheExchangedKeyIsRefusedAfterTwoTries()
        {
            var (engine, started, _) = await Started();

            Assert.False(started);
            Assert.Equal(2, engine.Tokens.Count);
            // Every token sent has a length that is a multiple of 16 and differs from the UTF-8
            // bytes of the plain token.
            Assert.All(engine.Tokens, t => Assert.True(t.Length % 16 == 0 && !t.SequenceEqual(Encoding.UTF8.GetBytes("user-token"))));
        }

        [Fact]
        public async Task WithNoEngineACallGivesNoDevices()
        {
            // No engine listens on port 1, so Start fails and the device call gives an empty list.
            var client = Client(1);

            Assert.False(await client.Start("user-token", new CancellationTokenSource(), false));
            Assert.Empty(client.GetAudioDeviceNames(true));
        }
    }
}
