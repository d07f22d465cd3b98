/*
 * Maps a current PbxState and a Transition to the next PbxState, calling the supplied send
 * callback with the activity record whenever a listed pair fires. NextState reads the Tag of the
 * current state first and then the Tag of the transition, so each outer case lists only the
 * transitions that state accepts. A pair that is not listed leaves the state unchanged and sends
 * nothing, so callers can pass every transition through it and simply store the returned value.
 */
using Microsoft.FSharp.Core;

namespace C9StateMachine
{
  [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static class PbxTransitionTable
  {
    /// <summary>
    /// The argument counts mark the first two parameters as one tupled group and send and ar as two
    /// further curried arguments, so F# callers apply it as NextState (state, transition) send ar.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCounts(new int[] { 2, 1, 1 })]
    public static PbxState NextState(PbxState currentState, Transition transition, FSharpFunc<DfaActivityRecord, global::Microsoft.FSharp.Core.Unit> send, DfaActivityRecord ar)
    {
      // Dispatch is on the numeric union Tag of each value; for example, current tag 2 with
      // transition tag 8 calls send once and returns PbxState.Hold.
      switch (currentState.Tag)
      {
        case 1:
          switch (transition.Tag)
          {
            case 0:
              // send runs before the return, so if it throws, the exception propagates and no next
              // state is returned.
              send.Invoke(ar);
              return PbxState.Active;
            case 1:
              send.Invoke(ar);
              return PbxState.Active;
            // This is the only listed pair that changes state without calling send.
            case 2:
              return PbxState.Active;
            case 3:
              send.Invoke(ar);
              return PbxState.Active;
          }
          break;
        case 2:
          switch (transition.Tag)
          {
            case 4:
              send.Invoke(ar);
              return PbxState.Idle;
            case 6:
              send.Invoke(ar);
              return PbxState.Idle;
            case 8:
              send.Invoke(ar);
              return PbxState.Hold;
            case 10:
              send.Invoke(ar);
              return PbxState.TransferHold;
            case 9:
              send.Invoke(ar);
              return PbxState.TransferPlaceHold;
            case 11:
              send.Invoke(ar);
              return PbxState.ConferenceHold;
            case 12:
              send.Invoke(ar);
              return PbxState.LargeConferenceHold;
          }
          break;
        case 3:
          switch (transition.Tag)
          {
            case 18:
              send.Invoke(ar);
              return PbxState.Idle;
            case 19:
              send.Invoke(ar);
              return PbxState.Active;
            case 20:
              send.Invoke(ar);
              return PbxState.TransferActive;
          }
          break;
        case 4:
          switch (transition.Tag)
          {
            case 1:
              send.Invoke(ar);
              return PbxState.TransferActive;
            case 4:
              send.Invoke(ar);
              return PbxState.Idle;
            case 13:
              send.Invoke(ar);
              return PbxState.Active;
            case 17:
              send.Invoke(ar);
              return PbxState.Hold;
          }
          break;
        case 5:
          switch (transition.Tag)
          {
            case 1:
              send.Invoke(ar);
              return PbxState.LargeConferenceActive;
            case 4:
              send.Invoke(ar);
              return PbxState.Idle;
            case 13:
              send.Invoke(ar);
              return PbxState.Active;
            case 14:
              send.Invoke(ar);
              return PbxState.LargeConferenceActive;
            case 16:
              send.Invoke(ar);
              return PbxState.LargeConferenceActive;
          }
          break;
        case 6:
          switch (transition.Tag)
          {
            // Transitions 5, 7 and 15 all land on LargeConferenceIHold from this state.
            case 5:
              send.Invoke(ar);
              return PbxState.LargeConferenceIHold;
            case 6:
              send.Invoke(ar);
              return PbxState.Idle;
            case 7:
              send.Invoke(ar);
              return PbxState.LargeConferenceIHold;
            case 12:
              send.Invoke(ar);
              return PbxState.LargeConferenceHold;
            case 15:
              send.Invoke(ar);
              return PbxState.LargeConferenceIHold;
          }
          break;
        case 7:
          switch (transition.Tag)
          {
            case 6:
              send.Invoke(ar);
              return PbxState.Hold;
            case 13:
              send.Invoke(ar);
              return PbxState.LargeConferenceActive;
          }
          break;
        case 8:
          switch (transition.Tag)
          {
            case 4:
              send.Invoke(ar);
              return PbxState.Idle;
            case 13:
              send.Invoke(ar);
              return PbxState.Active;
          }
          break;
        case 9:
          switch (transition.Tag)
          {
            // Transitions 1, 14, 15 and 16 all return ConferenceActive here, while 13 drops to
            // Active and 4 to Idle.
            case 1:
              send.Invoke(ar);
              return PbxState.ConferenceActive;
            case 4:
              send.Invoke(ar);
              return PbxState.Idle;
            case 13:
              send.Invoke(ar);
              return PbxState.Active;
            case 14:
              send.Invoke(ar);
              return PbxState.ConferenceActive;
            case 15:
              send.Invoke(ar);
              return PbxState.ConferenceActive;
            case 16:
              send.Invoke(ar);
              return PbxState.ConferenceActive;
          }
          break;
        case 10:
          switch (transition.Tag)
          {
            // Where state tags 2, 4, 5, 8 and 9 send transition tag 4 to Idle, this state returns
            // Active, and state tag 11 maps it to Hold.
            case 4:
              send.Invoke(ar);
              return PbxState.Active;
            case 6:
              send.Invoke(ar);
              return PbxState.Idle;
          }
          break;
        case 11:
          switch (transition.Tag)
          {
            case 4:
              send.Invoke(ar);
              return PbxState.Hold;
            case 18:
              send.Invoke(ar);
              return PbxState.Idle;
          }
          break;
      }

      // Reached for any state tag without an inner switch, such as 0 or anything above 11, and for
      // any unlisted transition; for example, current tag 3 with transition tag 4 returns
      // currentState, and send is never invoked.
      return currentState;
    }
  }
}
