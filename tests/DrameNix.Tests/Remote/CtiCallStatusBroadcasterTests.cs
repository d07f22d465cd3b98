/*
 * Checks that a dial tone status is prepared into a message carrying that very status, even while
 * an earlier button status, prepared first, still awaits its send result.
 */
using C9RemoteContracts;
using DrariRia.Dto;
using DrameNix.Tests.Components;
using QuabeVia.Components.RemoteControl.MessageBroadcasters;
using Xunit;

namespace DrameNix.Tests.Remote
{
    public class CtiCallStatusBroadcasterTests
    {
        [Fact]
        public void ADialToneStatusIsPreparedWhileAButtonStatusAwaitsItsSendResult()
        {
            var broadcaster = new CtiCallStatusBroadcaster(Fake.Of<IRemoteControllerSend<OutgoingMessage>>());
            broadcaster.Prepare(new CallStatus { ConnectionId = new ConnectionId { C9RefNumber = "SD-1" } });

            var dialTone = new CallStatus { DialToneInfo = new DialToneInfo { Appearance = "CDT-1" } };

            Assert.Same(dialTone, broadcaster.Prepare(dialTone).CallStatus);
        }
    }
}
