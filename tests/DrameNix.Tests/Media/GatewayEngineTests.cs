/*
 * Builds a real GatewayService by reflection over its first constructor. Its factory's
 * EventGateway is the recording fake _engine, every other parameter gets a proxy fake, and the
 * user cache answers _user. Start calls StartAudioEngineAsync with that user and a token source
 * that can be cancelled beforehand, so a test can drive sign-in and log-off in sequence on one
 * service. The last test instead builds an RpcEventGateway on a fake RPC client whose start
 * reports false, and reads what reaches CallMediaApi.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Concurrency;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using Xunit;
using Fake = DrameNix.Tests.Pbx.CallManagerTests.Fake;

namespace DrameNix.Tests.Media
{
    // The gateway service's engine start and connection test, on an engine gateway that answers
    // as the engine does, and the volumes the RPC gateway sends to the engine.
    public class GatewayEngineTests
    {
        private readonly UserInfo _user = new UserInfo
        {
            LoginInfo = new LoginInfo(),
            StunServers = new List<StunServer> { new StunServer { Hostname = "stun.example", Username = "u", Password = "p" } },
        };
        private readonly Fake _engine;
        private readonly GatewayService _service;

        public GatewayEngineTests()
        {
            var gateway = Fake.Of<IEventGateway>(out _engine);
            var factory = Fake.Of<IEventGatewayFactory>(out var factoryFake);
            factoryFake.On["get_EventGateway"] = _ => gateway;
            // The factory gives no gateway for VDI recording, so only _engine records engine
            // calls.
            factoryFake.On["get_EventGatewayForVdiRec"] = _ => null;
            var ctor = typeof(GatewayService).GetConstructors()[0];
            _service = (GatewayService)ctor.Invoke(ctor.GetParameters().Select(p =>
            {
                if (p.ParameterType == typeof(IEventGatewayFactory)) return factory;
                // Every other dependency is a Fake proxy of its own interface type.
                var fake = DispatchProxy.Create(p.ParameterType, typeof(Fake));
                if (p.ParameterType.Name == "IUserInfoCacheService") ((Fake)fake).On["get_Value"] = _ => _user;
                return fake;
            }).ToArray());
        }

        private Task<GrpcLoginCode> Start(bool cancelled = false)
        {
            var tokenSource = new CancellationTokenSource();
            if (cancelled) tokenSource.Cancel();
            // The supplied runner executes each action on the thread pool through Task.Run.
            return _service.StartAudioEngineAsync(_user, null, a => Task.Run(a), tokenSource);
        }

        [Fact]
        public async Task AnEngineThatFailsToStartFailsTheSignIn()
        {
            // The engine's start returns -1, which the service reports as OtherError.
            _engine.On["StartAudioEngine"] = _ => -1;

            Assert.Equal(GrpcLoginCode.OtherError, await Start());
        }

        [Fact]
        public async Task TheConnectionTestRunsAgainAfterLogoffAndANewSignIn()
        {
            // The token source is cancelled before each start, yet the connection test is still
            // asked for after the first start and again after Logoff and the second start.
            await Start(cancelled: true);
            _service.StartLoopbackTest(null, 10000, true);
            _service.Logoff();
            await Start(cancelled: true);
            _service.StartLoopbackTest(null, 10000, true);

            Assert.Equal(2, _engine.Calls.Count(c => c.Name == "StartLoopbackTest"));
        }

        // Volumes set together for two channels, or for the microphones of two devices, are all
        // sent to the engine.
        [Fact]
        public async Task VolumesSetTogetherForTwoChannelsOrTwoMicrophonesAreAllSent()
        {
            var rpc = Fake.Of<IC9RpcClient>(out var rpcFake);
            rpcFake.On["StartRpcClient"] = _ => Task.FromResult(false);
            var settings = Fake.Of<IApplicationSettingsCacheService>(out var settingsFake);
            settingsFake.On["get_TempRpcip"] = _ => "127.0.0.1";
            var gateway = new RpcEventGateway(Fake.Of<ILogService>(), rpc, Fake.Of<ITaskFactory>(), Fake.Of<IVdiModeService>(), settings);
            await gateway.Initialize("token", new CancellationTokenSource(), false);

            gateway.SetChannelOutputVolume("rDN-1", 10);
            gateway.SetChannelOutputVolume("rDN-2", 20);
            gateway.SetMicVolume(5, 0);
            gateway.SetMicVolume(6, 1);
            // Waits one second so the queued sends reach the RPC client before its calls are read.
            await Task.Delay(1000);

            // Each CallMediaApi call is read as the API name and its payload string, and each
            // payload is matched by the channel name it contains.
            var sent = rpcFake.Calls.Where(c => c.Name == "CallMediaApi").Select(c => ((string)c.Args[0], (string)c.Args[1])).ToList();
            Assert.Contains(sent, c => c.Item1 == "SetChannelOutputVolume" && c.Item2.Contains("rDN-1"));
            Assert.Contains(sent, c => c.Item1 == "SetChannelOutputVolume" && c.Item2.Contains("rDN-2"));
            Assert.Equal(2, sent.Count(c => c.Item1 == "SetMicVolume"));
        }
    }
}
