/*
 * Builds the inputs the hoot state machine decides on from a socket object. These are the button's
 * current state, whether the signed-in user's session has an active channel and an open mic, and
 * whether any other session, apart from gateway and conference ones, has its mic on.
 */
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using C9StateMachine;
using System.Linq;
using MineTra.Contracts;

namespace QuabeVia.Components.DialBoard.SoParsing
{
  public class NonMultiCastStateMachinePreconditionsGenerator : StateMachinePreconditionsGeneratorBase<NonMultiCastHootStatePreconditions, IButtonState<HootState>>
  {
    private readonly IUserInfoCacheService _userInfoCacheService;
    public NonMultiCastStateMachinePreconditionsGenerator(IUserInfoCacheService userInfoCacheService)
    {
      _userInfoCacheService = userInfoCacheService;
    }

    public override NonMultiCastHootStatePreconditions GeneratePreconditions(SocketObject so, IButtonState<HootState> viewModel)
    {
      // With no socket object every flag is false and only the current state is carried over.
      if (so == null)
      {
        return new NonMultiCastHootStatePreconditions(viewModel.State, false, false, false);
      }
      var session = so.Sessions.MatchUserSession(_userInfoCacheService.Value.UserName);

      return new NonMultiCastHootStatePreconditions(viewModel.State, session.IsChannelActive(), session.IsMicOn(), so.Sessions.ExcludeUser(_userInfoCacheService.Value.UserName).ExcludeGateway().ExcludeConference().MicOnSessions().Any()); 
    }

  }
}
