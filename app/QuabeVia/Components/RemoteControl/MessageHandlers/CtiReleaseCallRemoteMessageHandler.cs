/*
 * Maps a remote release message to one action: a dial tone release, a button strategy release, or
 * an early exit. Buttons are matched by C9RefNum against the shared button store, and strategies
 * come from the map that the base class built at construction. The lookup does not check the call
 * state first, so releasing a call that is not active is left to the handlers.
 */
using System.Linq;
using System.Threading;
using C9CallTypes.CloudDialTone.RemoteControl;
using C9Logging.Contracts;
using DrariRia.Dto;
using C9RemoteContracts;
using DrameNix.Common.DialPadState;
using Prism.Ioc;
using DrameNix.Common.RemoteControl;
using ReleaseCall = DrariRia.Dto.ReleaseCall;

namespace QuabeVia.Components.RemoteControl.MessageHandlers
{
    /// <summary>
    /// Releases a call through the dial tone handler or the strategy for the button's call type.
    /// </summary>
    public class CtiReleaseCallRemoteMessageHandler : CtiRemoteMessageHandlerBase<ReleaseCall>
    {
        /// <summary>
        /// Queues reject messages back to the remote side; only the unknown button case uses it
        /// here.
        /// </summary>
        private readonly IRemoteMessageBroadcaster _rejectBroadcaster;

        public CtiReleaseCallRemoteMessageHandler(IButtonStore buttonStore, IContainerProvider container, IRemoteMessageBroadcaster rejectBroadcaster, ILogService logService) : base(buttonStore, container, logService)
        {
            _rejectBroadcaster = rejectBroadcaster;
        }


        public override void Execute(ReleaseCall remoteEventReceived, CancellationToken ct)
        {
            // A dial tone connection is checked first and skips the button lookup entirely.
            if (remoteEventReceived.ConnectionId.DialTone != null)
            {
                DialToneRemoteHandler.Release(remoteEventReceived);
                return;
            }

            var c9RefNum = remoteEventReceived.ConnectionId.C9RefNumber;
            var button = ButtonStore.Buttons.FirstOrDefault(b => b.C9RefNum == c9RefNum);

            // Unlike initiate, a null C9RefNum reaches the lookup and normally ends here with an
            // InvalidId reject.
            if (button == null)
            {
                _rejectBroadcaster.AppendToSendQueue(CdtRemoteHandler.GetRejectMessage(remoteEventReceived, RejectionCode.InvalidId, $"A button could not be found for the C9RefNumber {c9RefNum}"));
                LogService.Warn($"A button could not be found for the C9RefNumber {c9RefNum}");
                return;
            }

            // Unlike a missing button, a call type without a strategy sends no reject, so the
            // remote side gets no reply.
            if (!StandardStrategies.TryGetValue(button.CallType, out var remoteHandlerStrategy))
            {
                LogService.Warn($"A strategy could not be found for call type {button.CallType} on button {button.C9RefNum}");
                return;
            }

            remoteHandlerStrategy.ReleaseCall(button, remoteEventReceived);
        }
    }
}
