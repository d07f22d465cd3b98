/*
 * Routes a remote request to start a call. Dial-tone requests go straight to the dial-tone
 * handler; other requests are matched to a button by reference number and handed to the standard
 * strategy for that button's call type. An unknown reference number is answered with an InvalidId
 * rejection and a warning, while a missing strategy is only logged.
 */
using System.Linq;
using System.Threading;
using C9CallTypes.CloudDialTone.RemoteControl;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrariRia.Dto;
using C9RemoteContracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.RemoteControl;
using Prism.Ioc;

namespace QuabeVia.Components.RemoteControl.MessageHandlers
{
    public class CtiInitiateCallRemoteMessageHandler : CtiRemoteMessageHandlerBase<InitiateCall>
    {
        private readonly IRemoteMessageBroadcaster _rejectBroadcaster;

        public CtiInitiateCallRemoteMessageHandler(IButtonStore buttonStore, IContainerProvider container,IRemoteMessageBroadcaster rejectBroadcaster, ILogService logService) : base(buttonStore, container, logService)
        {
            _rejectBroadcaster = rejectBroadcaster;
        }

        public override void Execute(InitiateCall remoteEventReceived, CancellationToken ct)
        {
            // Dial tone takes precedence, so a request carrying both a dial tone and a reference
            // number never reaches button lookup.
            if (remoteEventReceived.ConnectionId.DialTone != null)
            {
                DialToneRemoteHandler.Start(remoteEventReceived);
                return;
            }

            var c9RefNum = remoteEventReceived.ConnectionId.C9RefNumber;

            // A request with neither identifier is ignored without a log entry or a rejection.
            if (c9RefNum == null)
                return;

            var button = ButtonStore.Buttons.FirstOrDefault(b => b.C9RefNum == c9RefNum);

            if (button == null)
            {
                _rejectBroadcaster.AppendToSendQueue(CdtRemoteHandler.GetRejectMessage(remoteEventReceived, RejectionCode.InvalidId, $"A button could not be found for the C9RefNumber {c9RefNum}"));
                LogService.Warn($"A button could not be found for the C9RefNumber {c9RefNum}");
                return;
            }

            if (!StandardStrategies.TryGetValue(button.CallType, out var remoteHandlerStrategy))
            {
                LogService.Warn($"A strategy could not be found for call type {button.CallType} on button {button.C9RefNum}");
                return;
            }

            remoteHandlerStrategy.Start(button, remoteEventReceived);
        }
        
    }
}
