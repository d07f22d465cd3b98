/*
 * Parses a socket object for a non-multicast hoot button. It builds state-machine preconditions
 * from the socket object and view model, runs the static state machine, logs the result, passes it
 * to the result handler and then stores the socket object on the item. When the item and the new
 * state are both offline or both active, only a short ignore record is logged instead of the full
 * preconditions and result. Device selection maps the session's Dev code to an audio target and
 * keeps the prior one.
 */
using C9CallTypes.Hoot;
using C9Logging.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.UserPreferences;
using C9StateMachine;
using QuabeVia.Components.DialBoard.SoParsing;

namespace C9CallTypes.Hoot.SoParsing
{
    public class HootSoParsingService : SoParsingServiceBase<NonMultiCastHootViewModel>
    {
        private readonly IStateMachinePreconditionsGenerator<
            NonMultiCastHootStatePreconditions, NonMultiCastHootViewModel> _nonMultiCastStateMachinePreconditionsGenerator;
        private readonly IStateMachineResultHandler<NonMultiCastHootViewModel, NonMultiCastHootStateChange> _nonMultiCastStateMachineResultHandler;
        private readonly ILogService _logService;

        public HootSoParsingService
        (
            IUserInfoCacheService userInfoCacheService,
            IStateMachinePreconditionsGenerator<NonMultiCastHootStatePreconditions, NonMultiCastHootViewModel>
                nonMultiCastStateMachinePreconditionsGenerator,
            IStateMachineResultHandler<NonMultiCastHootViewModel, NonMultiCastHootStateChange> nonMultiCastStateMachineResultHandler,
            ILogService logService
        ) : base(userInfoCacheService)
        {
            _nonMultiCastStateMachinePreconditionsGenerator =
                nonMultiCastStateMachinePreconditionsGenerator;
            _nonMultiCastStateMachineResultHandler =
                nonMultiCastStateMachineResultHandler;
            _logService = logService;
        }

        public override void ParseSoForItemType(SocketObject so, NonMultiCastHootViewModel item)
        {
            var preconditions = _nonMultiCastStateMachinePreconditionsGenerator.GeneratePreconditions(so, item);

            var stateMachineResult = NonMultiCastHootStateMachine.GetState(preconditions);

            // Both offline or both active is treated as no meaningful change, so only the ignore
            // message is logged; the result is still handled below in either case.
            if((item.State.IsOffline && stateMachineResult.State.IsOffline) || (item.State.IsActive && stateMachineResult.State.IsActive))
            {
                _logService.Info(so.SocketObjectRecorder?.GenerateMessage(null, RecordedWhen.IdleOfflineIgnore),
                                 Loggers.BroadWorks);
            }

            else
            {
                // The anonymous object puts both the inputs and the outcome of the state machine
                // into one log record.
                _logService.Info(so.SocketObjectRecorder?.GenerateMessage(new { preconditions, stateMachineResult }, RecordedWhen.StateMachineResult),
                                 Loggers.BroadWorks);
            }

            // This runs before LastReceivedSo is updated, so the handler still sees the previous
            // socket object on the item when it builds the activity record.
            _nonMultiCastStateMachineResultHandler.HandleStateMachineResult(item, stateMachineResult, so);

            // The socket object is stored last so that the next parse sees this one as the
            // previous socket object.
            item.LastReceivedSo = so;
        }

        /// <summary>
        /// Each branch first copies the current device into PreviousAudioDevice so old and new can
        /// be compared later. "lhs" gives LeftHandset, "rhs" gives RightHandset, and any other
        /// value, including null, gives Mic.
        /// </summary>
        protected override void TrySetDeviceFromSo(Session me, NonMultiCastHootViewModel item)
        {
            if (me.Dev == "lhs")
            {
                item.PreviousAudioDevice = item.AudioDeviceType;
                item.AudioDeviceType = MineTra.Contracts.AudioDeviceTarget.LeftHandset;
            }

            else if (me.Dev == "rhs")
            {
                item.PreviousAudioDevice = item.AudioDeviceType;
                item.AudioDeviceType = MineTra.Contracts.AudioDeviceTarget.RightHandset;
            }

            else
            {
                item.PreviousAudioDevice = item.AudioDeviceType;
                item.AudioDeviceType = MineTra.Contracts.AudioDeviceTarget.Mic;
            }
        }
    }
}
