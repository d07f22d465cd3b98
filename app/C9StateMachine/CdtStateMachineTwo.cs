using System;

using Microsoft.FSharp.Core;

namespace C9StateMachine {
  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public class CdtStateMachineTwo {
    /// <summary>
    /// Maps the flags of one precondition set to a state change by walking a fixed decision tree;
    /// every leaf builds a fresh change, so callers never share arrays. The flags hasFarEnd, inConf, meConfHold, selfHold,
    /// selfMicOn, allActivePeerNormalHold, gwChannel and peerMicOn are used as they stand and their order of testing decides which leaf wins.
    /// </summary>
    public static CdtStateChange GetState(CdtStatePreconditions state) {
      if (state.hasFarEnd) {
        if (state.inConf) {
          if (state.meConfHold) {
            // With meConfHold set, the only accepted combination is selfHold clear and selfMicOn set; any other pairing
            // of these two is rejected as invalid.
            if (state.selfHold || !state.selfMicOn) {
              return InvalidChange();
            }
            // Every change built here carries an empty ring list and an all-None call reference
            // action, so no leaf of this tree ever rings or emits a call event.
            return new CdtStateChange(CdtState.IConferenceHold, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 4, ClickHandlerMode.Standard);
          }
          if (state.selfHold) {
            if (!state.selfMicOn) {
              return InvalidChange();
            }
            return new CdtStateChange(CdtState.IHold, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 3, ClickHandlerMode.Standard);
          }
          // Only when selfMicOn is clear does the tree look at allActivePeerNormalHold, gwChannel and peerMicOn; with selfMicOn set and none of meConfHold
          // or selfHold, the line is simply AllBusy.
          if (!state.selfMicOn) {
            if (state.allActivePeerNormalHold) {
              if (state.gwChannel) {
                // AllHeld here requires peerMicOn; allActivePeerNormalHold and gwChannel set without peerMicOn is treated as an impossible
                // combination.
                if (!state.peerMicOn) {
                  return InvalidChange();
                }
                return new CdtStateChange(CdtState.AllHeld, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 19, ClickHandlerMode.Disabled);
              }
              if (!state.peerMicOn) {
                return InvalidChange();
              }
              return new CdtStateChange(CdtState.PeerInitiated, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 20, ClickHandlerMode.Disabled);
            }
            if (state.gwChannel) {
              if (!state.peerMicOn) {
                // Without peerMicOn the ringing line shows URing, with peerMicOn it shows UBusy; both keep the
                // button disabled.
                return new CdtStateChange(CdtState.URing, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 21, ClickHandlerMode.Disabled);
              }
              return new CdtStateChange(CdtState.UBusy, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 17, ClickHandlerMode.Disabled);
            }
            if (!state.peerMicOn) {
              return new CdtStateChange(CdtState.Idle, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 30, ClickHandlerMode.Disabled);
            }
            return new CdtStateChange(CdtState.PeerInitiated, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 18, ClickHandlerMode.Disabled);
          }
          // This is the only leaf under hasFarEnd and inConf with Standard clicks besides the hold states,
          // and all three carry CanHold.
          return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 2, ClickHandlerMode.Standard);
        }
        // Below this point inConf is clear, every leaf uses 0 instead of 2 for the sixth argument, and
        // hold-type states carry AutoDrop rather than CanHold.
        if (state.gwChannel) {
          if (state.meConfHold) {
            if (state.selfHold || !state.selfMicOn) {
              return InvalidChange();
            }
            return new CdtStateChange(CdtState.IConferenceHold, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 14, ClickHandlerMode.Disabled);
          }
          if (state.selfHold) {
            // selfHold with peerMicOn picks AllHold when allActivePeerNormalHold is set and IHold otherwise; selfHold without peerMicOn always
            // gives AllHold, regardless of allActivePeerNormalHold.
            if (state.peerMicOn) {
              if (state.allActivePeerNormalHold) {
                if (!state.selfMicOn) {
                  return InvalidChange();
                }
                return new CdtStateChange(CdtState.AllHold, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 10, ClickHandlerMode.Disabled);
              }
              if (!state.selfMicOn) {
                return InvalidChange();
              }
              return new CdtStateChange(CdtState.IHold, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 11, ClickHandlerMode.Disabled);
            }
            if (!state.selfMicOn) {
              return InvalidChange();
            }
            return new CdtStateChange(CdtState.AllHold, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 9, ClickHandlerMode.Disabled);
          }
          if (state.selfMicOn) {
            return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 6, ClickHandlerMode.Disabled);
          }
          if (state.allActivePeerNormalHold) {
            if (!state.peerMicOn) {
              return InvalidChange();
            }
            return new CdtStateChange(CdtState.AllHeld, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 25, ClickHandlerMode.Disabled);
          }
          if (!state.peerMicOn) {
            return new CdtStateChange(CdtState.URing, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 27, ClickHandlerMode.Disabled);
          }
          return new CdtStateChange(CdtState.UBusy, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 23, ClickHandlerMode.Disabled);
        }
        // Same meConfHold rule as above: selfHold clear and selfMicOn set are both required, otherwise invalid.
        if (state.meConfHold) {
          if (state.selfHold || !state.selfMicOn) {
            return InvalidChange();
          }
          return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 15, ClickHandlerMode.Disabled);
        }
        if (state.selfHold) {
          if (!state.selfMicOn) {
            return InvalidChange();
          }
          return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 12, ClickHandlerMode.Disabled);
        }
        if (state.selfMicOn) {
          return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 7, ClickHandlerMode.Disabled);
        }
        if (state.allActivePeerNormalHold) {
          if (!state.peerMicOn) {
            return InvalidChange();
          }
          return new CdtStateChange(CdtState.PeerInitiated, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 26, ClickHandlerMode.Disabled);
        }
        if (!state.peerMicOn) {
          // The plain idle line under hasFarEnd is the one Idle leaf that keeps Standard clicks; the Idle
          // leaf reached with inConf set stays disabled.
          return new CdtStateChange(CdtState.Idle, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 31, ClickHandlerMode.Standard);
        }
        return new CdtStateChange(CdtState.PeerInitiated, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 24, ClickHandlerMode.Disabled);
      }
      // With hasFarEnd clear the line is always Offline; inConf only picks 2 or 0, and selfMicOn only adds AutoDrop.
      if (state.inConf) {
        if (!state.selfMicOn) {
          return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 36, ClickHandlerMode.Disabled);
        }
        return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 33, ClickHandlerMode.Disabled);
      }
      if (!state.selfMicOn) {
        return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 37, ClickHandlerMode.Disabled);
      }
      return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 34, ClickHandlerMode.Disabled);
    }

    /// <summary>
    /// Shared result for rejected flag combinations: Invalid state, no actions, zero for both
    /// numbers and clicks disabled.
    /// </summary>
    private static CdtStateChange InvalidChange() {
      return new CdtStateChange(CdtState.Invalid, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 0, ClickHandlerMode.Disabled);
    }
  }
}
