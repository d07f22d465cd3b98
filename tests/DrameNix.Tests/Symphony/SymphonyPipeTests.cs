/*
 * Runs the Symphony named pipe end to end over a real local pipe, with a real receiver and edition
 * service and every other dependency faked. It also checks the auto-answer mapping in both
 * directions. Initialize starts the pipe server, and a client stream then reads two
 * length-delimited responses and writes one request. Afterwards the test polls the cache until the
 * token lands. Every wait is bounded, so a missing message fails the test rather than hanging it.
 */
using System;
using System.Linq;
using System.IO.Pipes;
using System.Threading.Tasks;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CloudHub.Contracts.Services;
using C9LocalController.Protocol;
using C9Logging.Contracts;
using C9NamedPipe;
using C9SymphonyIntegration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.Models;
using DrameNix.Common.ProductType;
using DrameNix.Common.Services;
using DrameNix.Tests.Components;
using Google.Protobuf;
using Prism.Ioc;
using Xunit;

namespace DrameNix.Tests.Symphony
{
    /// <summary>The Symphony pipe as the integration manager runs it: the pipe server, the sender's queue and the receiver, over a real local pipe.</summary>
    public class SymphonyPipeTests
    {
        // When Symphony connects, the first message is the version (sequence 1) and then the
        // console's state, starting with its edition (no edition yet: Enterprise); a token that
        // Symphony sends lands in the cache. Every message is length-delimited both ways.
        [Fact]
        public async Task A_connecting_client_gets_the_version_then_the_state_and_its_token_is_kept()
        {
            // A fresh GUID in the pipe name stops repeated or parallel runs from connecting to
            // another run's pipe.
            var cache = new SymphonyCache { PipeName = "symphony-c9-test-" + Guid.NewGuid().ToString("N") };
            // Every dependency of the receiver except the cache is null, so the token request
            // below must reach the cache without touching any of them.
            var receiver = new SymphonyNamedPipeReceiver(null, null, null, null, null, null, null, cache, null, null, null, null, null);
            var editions = new TraderProductTypeService(new TraderProductTypeFactory(), Fake.Of<IApplicationParameters>(), Fake.Of<IContainerProvider>());
            var manager = new SymphonyIntegrationManager(Fake.Of<ILogService>(), Fake.Of<ICloudHubService>(), Fake.Of<IIntercomService>(), Fake.Of<IDynamicIntercomUserService>(),
                Fake.Of<IAudioDeviceManager>(), Fake.Of<IDndService>(), new NamedPipeServer(), receiver, Fake.Of<IUserPreferenceCacheService>(), editions,
                new ConcurrentActionQueueFactory(), Fake.Of<IAudioControl>(), cache, Fake.Of<ITaskFactory>());

            // The client connects before the startup task is awaited, and both waits are limited
            // to ten seconds.
            var started = manager.Initialize();
            using var pipe = new NamedPipeClientStream(".", cache.PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            await pipe.ConnectAsync(10000);
            await started.WaitAsync(TimeSpan.FromSeconds(10));
            // ParseDelimitedFrom blocks on the pipe, so it runs on the thread pool where WaitAsync
            // can time it out. The two calls read the first two responses in the order they were
            // sent.
            var version = await Task.Run(() => Response.Parser.ParseDelimitedFrom(pipe)).WaitAsync(TimeSpan.FromSeconds(10));
            var edition = await Task.Run(() => Response.Parser.ParseDelimitedFrom(pipe)).WaitAsync(TimeSpan.FromSeconds(10));

            // The version message carries sequence number 1 and major version 2. The state message
            // that follows carries sequence number 2.
            Assert.Equal((1u, 2), (version.SequenceNumber, version.Version.Major));
            Assert.Equal((2u, C9LocalController.Protocol.TraderProductType.Enterprise), (edition.SequenceNumber, edition.TraderApplicationType.TraderProductType));

            // WriteDelimitedTo prefixes the request with its length, matching how the responses
            // were read, and Flush pushes it through the pipe.
            new Request { SetUserJwt = new SetUserJwt { Token = "jwt-1" } }.WriteDelimitedTo(pipe);
            pipe.Flush();
            // The receiver stores the token on its own thread, so the cache is polled every 50 ms
            // for up to 100 tries, about five seconds.
            for (var i = 0; i < 100 && cache.SymphonyToken == null; i++) await Task.Delay(50);

            Assert.Equal("jwt-1", cache.SymphonyToken);
        }
    
        // Symphony's auto-answer switch and the console's intercom receive-call mode map both
        // ways: off is Ring, half duplex AutoSpeaker, full duplex AutoAnswer.
        [Theory]
        [InlineData(false, false, ReceiveCallMode.Ring)]
        [InlineData(true, true, ReceiveCallMode.AutoSpeaker)]
        [InlineData(true, false, ReceiveCallMode.AutoAnswer)]
        public void Auto_answer_maps_to_the_receive_call_mode_and_back(bool autoAnswer, bool halfDuplex, ReceiveCallMode mode)
        {
            var intercom = Fake.Of<IIntercomService>();
            // Only the intercom service is supplied, so SetIntercomAutoAnswer must reach it
            // without touching the other, null, dependencies.
            new SymphonyNamedPipeReceiver(null, null, null, null, null, intercom, null, null, null, null, null, null, null)
                .SetIntercomAutoAnswer(new SetIntercomAutoAnswer { AutoAnswer = autoAnswer, HalfDuplex = halfDuplex });

            // The mode is read from the recorded call. For example, auto-answer on with half
            // duplex must produce AutoSpeaker.
            Assert.Equal(mode, Fake.CallsOf(intercom).Single(c => c.Name == "OnSetDynamicIntercomAutoAnswer").Args[0]);

            Response sent = null;
            // The fake server reports itself connected and captures the response passed to
            // Publish. Every other member answers null.
            var server = Fake.Of<INamedPipeServer>((name, args) => name == "Publish" ? sent = (Response)args[0] : name == "get_IsConnected" ? true : null);
            // The fake queue runs each enqueued action at once, so the publish has already
            // happened when SendIntercomAutoAnswer returns.
            var queue = Fake.Of<IConcurrentActionPriorityQueue>((name, args) => { if (name == "Enqueue") ((Action)args[0])(); return null; });
            new SymphonyNamedPipeSender(null, server, null, queue, null, null).SendIntercomAutoAnswer(mode);

            // The reverse mapping must restore both flags. Ring, for example, goes back to
            // auto-answer false with half duplex false.
            Assert.Equal((autoAnswer, halfDuplex), (sent.IntercomAutoAnswer.AutoAnswer, sent.IntercomAutoAnswer.HalfDuplex));
        }
    }
}
