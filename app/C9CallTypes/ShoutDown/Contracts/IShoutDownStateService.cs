/*
 * Maps a current shout-down state and four flags to a state.
 */
using C9StateMachine;

namespace C9CallTypes.ShoutDown.Contracts;

public interface IShoutDownStateService
{
    ShoutDownState GetState(ShoutDownState state, bool others, bool iMic, bool uMic, bool isRinging);
}
