/*
 * Checks that ShoutDownRemoteStatusUploader reports a UBusy to AllBusy transition through the
 * remote-control manager. The report is one CallStatus carrying the button's ref, the button id
 * and the AllBusy status code.
 */
using System.Linq;
using C9CallTypes.ShoutDown;
using C9CallTypes.ShoutDown.RemoteControl;
using C9StateMachine;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.RemoteControl;
using DrameNix.Tests.Components;
using DrariRia.Dto;
using MineTra.Contracts.Gateway.Models;
using Xunit;

namespace DrameNix.Tests.Calls
{
    public class ShoutDownRemoteStatusTests
    {
        [Fact]
        public void AShoutDownTalkingWhenTheLinkComesUpReportsItsNextState()
        {
            // The preference fake answers only get_AudioSpkr, with a default AudioSpkr; every
            // other member gives null.
            var preferences = Fake.Of<IUserPreferenceCacheService>((name, args) => name == "get_AudioSpkr" ? new AudioSpkr() : null);
            var shout = Fake.Build<ShoutDownViewModel>(preferences);
            shout.Button = new ButtonArr { Id = 4, C9RefNum = "sd1" };
            shout.ButtonLabel = "Desk";
            // CanSend answers true, so the uploader is allowed to send.
            var manager = Fake.Of<IRemoteControllerManager>((name, args) => name == "CanSend" ? true : null);

            // The call went busy while the link could not send, so the uploader saw no start.
            new ShoutDownRemoteStatusUploader(Fake.Of<IRefreshLoginService>()).SendStatusUpdate(manager, shout,
                ShoutDownState.UBusy, ShoutDownState.AllBusy, new SocketObject { Sessions = new Session[0] });

            // Exactly one Send call must have happened; its first argument is the CallStatus.
            var sent = (CallStatus)Fake.CallsOf(manager).Single(c => c.Name == "Send").Args[0];
            Assert.Equal(("sd1", 4, StatusCode.AllBusy), (sent.ConnectionId.C9RefNumber, sent.ButtonId, sent.CallStatusCode));
        }
    }
}
