/*
 * Builds the preconditions read by the non-multicast hoot state machine. They hold the button's
 * current state plus three flags from the socket object: whether the user's own session has an
 * active channel, whether its mic is on, and whether any other non-gateway, non-conference session
 * has its mic on.
 */
using C9CallTypes.CloudDialTone.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.UserPreferences;
using C9StateMachine;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.DialBoard.SoParsing;
using MineTra.Contracts;
using System.Linq;

namespace C9CallTypes.Hoot.SoParsing
{
    public class NonMultiCastStateMachinePreconditionsGenerator :
        StateMachinePreconditionsGeneratorBase<NonMultiCastHootStatePreconditions, IButtonState<HootState>>
    {
        private readonly IUserInfoCacheService _userInfoCacheService;

        public NonMultiCastStateMachinePreconditionsGenerator(IUserInfoCacheService userInfoCacheService)
        {
            _userInfoCacheService = userInfoCacheService;
        }

        public override NonMultiCastHootStatePreconditions GeneratePreconditions(SocketObject so, IButtonState<HootState> viewModel)
        {
            // Without a socket object all three flags are false, so only the current state decides
            // the outcome.
            if(so == null) return new NonMultiCastHootStatePreconditions(viewModel.State, false, false, false);

            // The argument order is current state, own channel active, own mic on, and any other
            // mic on; the user's session is looked up by username for each of the first two flags.
            return new NonMultiCastHootStatePreconditions
            (
                viewModel.State,
                so.Sessions.MatchUserSession(_userInfoCacheService.Value.UserName).IsChannelActive(),
                so.Sessions.MatchUserSession(_userInfoCacheService.Value.UserName).IsMicOn(),
                so.Sessions.ExcludeUser(_userInfoCacheService.Value.UserName).
                    ExcludeGateway().ExcludeConference().MicOnSessions().Any()
            );
        }
    }
}
