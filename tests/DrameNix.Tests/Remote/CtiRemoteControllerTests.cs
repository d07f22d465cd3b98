/*
 * Runs a CtiRemoteController against a WebSocket server that HttpListener hosts on a free loopback
 * port. The server sends a protobuf IncomingMessage holding an InitiateCall, and the test waits
 * for the controller to raise InitiateCallEvent. The controller then sends a CallStatus, and the
 * test parses the binary frame as an OutgoingMessage that must carry the call id and the
 * Authorization header built from the token. Every wait is capped at ten seconds, so a stalled
 * socket fails the test instead of hanging it. Logging and application parameters come from Silent
 * proxies.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using C9RemoteContracts.Event;
using C9RemoteController;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using DrariRia.Dto;
using Google.Protobuf;
using Xunit;

namespace DrameNix.Tests.Remote
{
    public class CtiRemoteControllerTests
    {
        /// <summary>
        /// DispatchProxy whose Invoke returns null for every member, so the interface methods it
        /// stands behind do nothing.
        /// </summary>
        public class Silent : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args) => null;
        }

        [Fact]
        public async Task ACallTheRemoteSideInitiatesIsRaisedAndItsStatusGoesBackWithTheToken()
        {
            // Binding to port 0 lets the operating system choose a free port. The probe is stopped
            // at once so the HttpListener can take that port number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            // The program's start makes the log service first (it needs WPF); the adapter's queue logs through it.
            typeof(LogService).GetProperty(nameof(LogService.Instance)).SetValue(null, DispatchProxy.Create<ILogService, Silent>());
            var controller = new CtiRemoteController(new ConcurrentActionQueueFactory(), DispatchProxy.Create<IApplicationParameters, Silent>());
            var initiated = new TaskCompletionSource<InitiateCallEventArgs>();
            // TrySetResult keeps only the first event's arguments if the event is raised more than
            // once.
            controller.InitiateCallEvent += (s, e) => initiated.TrySetResult(e);
            // Connect is not awaited because its handshake completes only after the server side
            // accepts the upgrade below.
            _ = controller.Connect($"ws://localhost:{port}/", "token-1");

            // Accepting with the "Tls" subprotocol works only if the controller offered it, since
            // HttpListener refuses a subprotocol the client did not request.
            var socket = (await (await listener.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(10))).AcceptWebSocketAsync("Tls")).WebSocket;
            var incoming = new IncomingMessage { InitiateCall = new InitiateCall { ConnectionId = new ConnectionId { C9RefNumber = "C9-1" } } };
            await socket.SendAsync(incoming.ToByteArray(), WebSocketMessageType.Binary, true, CancellationToken.None);
            Assert.Equal("C9-1", (await initiated.Task.WaitAsync(TimeSpan.FromSeconds(10))).InitiateCall.ConnectionId.C9RefNumber);

            controller.SendMessage(new CallStatus { ConnectionId = new ConnectionId { C9RefNumber = "C9-1" } });
            var buffer = new byte[4096];
            var received = await socket.ReceiveAsync(buffer, CancellationToken.None).WaitAsync(TimeSpan.FromSeconds(10));
            // Parsing with received.Count relies on the whole OutgoingMessage arriving in one
            // receive of at most 4096 bytes.
            var sent = OutgoingMessage.Parser.ParseFrom(buffer, 0, received.Count);
            Assert.Equal("C9-1", sent.CallStatus.ConnectionId.C9RefNumber);
            // The "token-1" given to Connect comes back prefixed with "Bearer " in the message's
            // Headers map.
            Assert.Equal("Bearer token-1", sent.Headers["Authorization"]);

            // The next receive gets the controller's close frame, and the continuation then closes
            // the server's output side so LogOff's close handshake can finish.
            _ = socket.ReceiveAsync(buffer, CancellationToken.None).ContinueWith(_ => socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None));
            await controller.LogOff().WaitAsync(TimeSpan.FromSeconds(10));
        }
    }
}
