/*
 * Exercises CtiInitiateCallRemoteMessageHandler with recording Fake.Of objects. The handler looks
 * up the request's C9RefNumber among IButtonStore.Buttons and rejects unknown ids through
 * IRemoteMessageBroadcaster.AppendToSendQueue. Dial-tone requests go to the IDialToneRemoteHandler
 * held in the Unity container. For a known button, the handler calls Start on the registered
 * IRemoteControlHandler whose CallType matches the button's. Container holds only the dial-tone
 * handler, so a test adds any other handler itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using C9Logging.Contracts;
using C9RemoteContracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.RemoteControl;
using DrameNix.Tests.Components;
using DrariRia.Dto;
using MineTra.Contracts;
using Prism.Unity;
using QuabeVia.Components.RemoteControl.MessageHandlers;
using Unity;
using Xunit;

namespace DrameNix.Tests.Remote
{
    // The CTI link's call requests, as the remote controller factory attaches their handler.
    public class RemoteMessageHandlerTests
    {
        private static readonly ILogService Log = Fake.Of<ILogService>();

        private static UnityContainerExtension Container(IDialToneRemoteHandler dialTone)
        {
            var container = new UnityContainerExtension();
            container.Instance.RegisterInstance(dialTone);
            return container;
        }

        /// <summary>
        /// Answers only get_Buttons, and only with an empty list, so every C9RefNumber lookup
        /// misses.
        /// </summary>
        private static IButtonStore NoButtons() => Fake.Of<IButtonStore>((name, args) => name == "get_Buttons" ? new List<IButtonDialPadItem>() : null);

        [Fact]
        public void ACallRequestForAnUnknownButtonIsRejectedAndADialToneRequestGoesToTheDialTone()
        {
            var dialTone = Fake.Of<IDialToneRemoteHandler>();
            var rejects = Fake.Of<IRemoteMessageBroadcaster>();
            var handler = new CtiInitiateCallRemoteMessageHandler(NoButtons(), Container(dialTone), rejects, Log);

            var unknown = new InitiateCall { ConnectionId = new ConnectionId { C9RefNumber = "SD-1" } };
            handler.Execute(unknown, CancellationToken.None);
            // A ConnectionId that sets DialTone instead of C9RefNumber must reach the dial-tone
            // handler's Start rather than be rejected.
            var toDialTone = new InitiateCall { ConnectionId = new ConnectionId { DialTone = new DialTone() } };
            handler.Execute(toDialTone, CancellationToken.None);

            // Single also shows that the dial-tone request produced no second reject.
            var reject = (RejectMessage)Fake.CallsOf(rejects).Single(c => c.Name == "AppendToSendQueue").Args[0];
            Assert.Equal((RejectionCode.InvalidId, RejectionMessageType.Initiate, "SD-1"), (reject.RejectionCode, reject.MessageType, reject.ConnectionId.C9RefNumber));
            // The reject carries the original request object itself, not a copy.
            Assert.Same(unknown, reject.InitiateCall);
            Assert.Same(toDialTone, Fake.CallsOf(dialTone).Single(c => c.Name == "Start").Args[0]);
        }

        [Fact]
        public void ACallRequestForAKnownButtonStartsTheStrategyOfItsCallType()
        {
            // The switch gives the button only its id and call type; every other member returns
            // null.
            var button = Fake.Of<IButtonDialPadItem>((name, args) => name switch { "get_C9RefNum" => "RD-1", "get_CallType" => (object)CallType.RingDown, _ => null });
            var store = Fake.Of<IButtonStore>((name, args) => name == "get_Buttons" ? new List<IButtonDialPadItem> { button } : null);
            var ringDown = Fake.Of<IStandardRemoteHandler>((name, args) => name == "get_CallType" ? (object)CallType.RingDown : null);
            var container = Container(Fake.Of<IDialToneRemoteHandler>());
            // The handler is registered under a name as IRemoteControlHandler, and the test
            // expects it to be picked because its get_CallType equals the button's CallType.
            container.Instance.RegisterInstance<IRemoteControlHandler>("ringDown", ringDown);
            var handler = new CtiInitiateCallRemoteMessageHandler(store, container, Fake.Of<IRemoteMessageBroadcaster>(), Log);

            var request = new InitiateCall { ConnectionId = new ConnectionId { C9RefNumber = "RD-1" } };
            handler.Execute(request, CancellationToken.None);

            // Start receives the matched button as its first argument and the original request as
            // its second.
            var start = Fake.CallsOf(ringDown).Single(c => c.Name == "Start");
            Assert.Same(button, start.Args[0]);
            Assert.Same(request, start.Args[1]);
        }
    }
}
