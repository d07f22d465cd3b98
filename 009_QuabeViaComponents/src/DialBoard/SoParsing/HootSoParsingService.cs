/*
 * Passes each socket object received for a non-multicast hoot button through three steps. The
 * injected preconditions generator turns the socket object and the view model into preconditions.
 * NonMultiCastHootStateMachine.GetState maps those preconditions to a state change, and the
 * injected result handler applies that change to the view model. The override below records the
 * old audio device before choosing Lhs, Rhs or Default from the session's Dev value.
 */
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState.Models;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using C9StateMachine;
using QuabeVia.Components.DialBoard.Button;
using static QuabeVia.Components.DialBoard.SoParsing.DeviceSoParsingExtensions;

namespace QuabeVia.Components.DialBoard.SoParsing
{
    public class HootSoParsingService : SoParsingServiceBase<NonMultiCastHootViewModel>
    {
        private readonly IStateMachinePreconditionsGenerator<NonMultiCastHootStatePreconditions, NonMultiCastHootViewModel> _nonMultiCastStateMachinePreconditionsGenerator;

        private readonly IStateMachineResultHandler<NonMultiCastHootViewModel, NonMultiCastHootStateChange> _nonMultiCastStateMachineResultHandler;

        public HootSoParsingService(
            IUserInfoCacheService userInfoCacheService,
            IStateMachinePreconditionsGenerator<NonMultiCastHootStatePreconditions,
                NonMultiCastHootViewModel> nonMultiCastStateMachinePreconditionsGenerator,
            IStateMachineResultHandler<NonMultiCastHootViewModel, NonMultiCastHootStateChange>
                nonMultiCastStateMachineResultHandler) : base(userInfoCacheService)
        {
            _nonMultiCastStateMachinePreconditionsGenerator = nonMultiCastStateMachinePreconditionsGenerator;
            _nonMultiCastStateMachineResultHandler = nonMultiCastStateMachineResultHandler;
        }

        public override void ParseSoForItemType(SocketObject so, NonMultiCastHootViewModel item)
        {
            var preconditions = _nonMultiCastStateMachinePreconditionsGenerator.GeneratePreconditions(so, item);
            var nmcResult = NonMultiCastHootStateMachine.GetState(preconditions);
            _nonMultiCastStateMachineResultHandler.HandleStateMachineResult(item, nmcResult, so);
            // This is set only after the handler runs, so anything reading LastReceivedSo during
            // handling still sees the previous socket object.
            item.LastReceivedSo = so;
        }

        protected override void TrySetDeviceFromSo(Session me, NonMultiCastHootViewModel item)
        {
            // Any Dev value that matches neither DeviceLhs nor DeviceRhs falls back to Default. In
            // every branch, PreviousAudioDevice receives the value from before the change, even
            // when the value stays the same.
            if (me.Dev == DeviceLhs)
            {
                item.PreviousAudioDevice = item.AudioDeviceType;
                item.AudioDeviceType = AudioDeviceTarget.Lhs;
            }
            else if (me.Dev == DeviceRhs)
            {
                item.PreviousAudioDevice = item.AudioDeviceType;
                item.AudioDeviceType = AudioDeviceTarget.Rhs;
            }
            else
            {
                item.PreviousAudioDevice = item.AudioDeviceType;
                item.AudioDeviceType = AudioDeviceTarget.Default;
            }
        }
    }
}
