/*
 * Works out the next ShoutDownState from the current state and four flags (others, iMic, uMic,
 * isRinging). The EnableSubscribeOpt preference, read on every call, decides between the state
 * machine's GetState and GetLegacyState. Both receive the same five-value tuple.
 */
using System;
using C9CallTypes.ShoutDown.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.UserPreferences;
using C9StateMachine;

namespace C9CallTypes.ShoutDown.Utility;

public class ShoutDownStateService : IShoutDownStateService
{
    private readonly IUserPreferenceCacheService _userPreferenceCacheService;
    /// <summary>
    /// Each service instance owns its own state machine, and every call uses it.
    /// </summary>
    private readonly ShoutDownStateMachine _shoutDownStateMachine = new();

    public ShoutDownStateService(IUserPreferenceCacheService userPreferenceCacheService)
    {
        _userPreferenceCacheService = userPreferenceCacheService;
    }

    public ShoutDownState GetState(ShoutDownState state, bool others, bool iMic, bool uMic, bool isRinging)
    {
        return _userPreferenceCacheService.General.EnableSubscribeOpt 
            ? _shoutDownStateMachine.GetState(new Tuple<ShoutDownState, bool, bool, bool, bool>(state, others, iMic, uMic, isRinging)) 
            : _shoutDownStateMachine.GetLegacyState(new Tuple<ShoutDownState, bool, bool, bool, bool>(state, others, iMic, uMic, isRinging));
    }
}
