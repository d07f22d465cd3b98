using System;

using Microsoft.FSharp.Core;

namespace C9StateMachine {
  [Serializable]
  [CompilationMapping(SourceConstructFlags.ObjectType)]
  public class CdtStateMachineTwo {
    /// <summary>
    /// Maps the flags of one precondition set to a state change by walking a fixed decision tree;
    /// every leaf builds a fresh change, so callers never share arrays. The flags du, dv, dz, ee,
    /// ef, dn, dr and ec are used as they stand and their order of testing decides which leaf wins.
    /// </summary>
    public static CdtStateChange GetState(CdtStatePreconditions state) {
      if (state.du) {
        if (state.dv) {
          if (state.dz) {
            // With dz set, the only accepted combination is ee clear and ef set; any other pairing
            // of these two is rejected as invalid.
            if (state.ee || !state.ef) {
              return InvalidChange();
            }
            // Every change built here carries an empty ring list and an all-None call reference
            // action, so no leaf of this tree ever rings or emits a call event.
            return new CdtStateChange(CdtState.IConferenceHold, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 4, ClickHandlerMode.Standard);
          }
          if (state.ee) {
            if (!state.ef) {
              return InvalidChange();
            }
            return new CdtStateChange(CdtState.IHold, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 3, ClickHandlerMode.Standard);
          }
          // Only when ef is clear does the tree look at dn, dr and ec; with ef set and none of dz
          // or ee, the line is simply AllBusy.
          if (!state.ef) {
            if (state.dn) {
              if (state.dr) {
                // AllHeld here requires ec; dn and dr set without ec is treated as an impossible
                // combination.
                if (!state.ec) {
                  return InvalidChange();
                }
                return new CdtStateChange(CdtState.AllHeld, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 19, ClickHandlerMode.Disabled);
              }
              if (!state.ec) {
                return InvalidChange();
              }
              return new CdtStateChange(CdtState.PeerInitiated, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 20, ClickHandlerMode.Disabled);
            }
            if (state.dr) {
              if (!state.ec) {
                // Without ec the ringing line shows URing, with ec it shows UBusy; both keep the
                // button disabled.
                return new CdtStateChange(CdtState.URing, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 21, ClickHandlerMode.Disabled);
              }
              return new CdtStateChange(CdtState.UBusy, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 17, ClickHandlerMode.Disabled);
            }
            if (!state.ec) {
              return new CdtStateChange(CdtState.Idle, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 30, ClickHandlerMode.Disabled);
            }
            return new CdtStateChange(CdtState.PeerInitiated, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 18, ClickHandlerMode.Disabled);
          }
          // This is the only leaf under du and dv with Standard clicks besides the hold states,
          // and all three carry CanHold.
          return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 2, ClickHandlerMode.Standard);
        }
        // Below this point dv is clear, every leaf uses 0 instead of 2 for the sixth argument, and
        // hold-type states carry AutoDrop rather than CanHold.
        if (state.dr) {
          if (state.dz) {
            if (state.ee || !state.ef) {
              return InvalidChange();
            }
            return new CdtStateChange(CdtState.IConferenceHold, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 14, ClickHandlerMode.Disabled);
          }
          if (state.ee) {
            // ee with ec picks AllHold when dn is set and IHold otherwise; ee without ec always
            // gives AllHold, regardless of dn.
            if (state.ec) {
              if (state.dn) {
                if (!state.ef) {
                  return InvalidChange();
                }
                return new CdtStateChange(CdtState.AllHold, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 10, ClickHandlerMode.Disabled);
              }
              if (!state.ef) {
                return InvalidChange();
              }
              return new CdtStateChange(CdtState.IHold, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 11, ClickHandlerMode.Disabled);
            }
            if (!state.ef) {
              return InvalidChange();
            }
            return new CdtStateChange(CdtState.AllHold, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 9, ClickHandlerMode.Disabled);
          }
          if (state.ef) {
            return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 6, ClickHandlerMode.Disabled);
          }
          if (state.dn) {
            if (!state.ec) {
              return InvalidChange();
            }
            return new CdtStateChange(CdtState.AllHeld, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 25, ClickHandlerMode.Disabled);
          }
          if (!state.ec) {
            return new CdtStateChange(CdtState.URing, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 27, ClickHandlerMode.Disabled);
          }
          return new CdtStateChange(CdtState.UBusy, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 23, ClickHandlerMode.Disabled);
        }
        // Same dz rule as above: ee clear and ef set are both required, otherwise invalid.
        if (state.dz) {
          if (state.ee || !state.ef) {
            return InvalidChange();
          }
          return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 15, ClickHandlerMode.Disabled);
        }
        if (state.ee) {
          if (!state.ef) {
            return InvalidChange();
          }
          return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 12, ClickHandlerMode.Disabled);
        }
        if (state.ef) {
          return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 7, ClickHandlerMode.Disabled);
        }
        if (state.dn) {
          if (!state.ec) {
            return InvalidChange();
          }
          return new CdtStateChange(CdtState.PeerInitiated, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 26, ClickHandlerMode.Disabled);
        }
        if (!state.ec) {
          // The plain idle line under du is the one Idle leaf that keeps Standard clicks; the Idle
          // leaf reached with dv set stays disabled.
          return new CdtStateChange(CdtState.Idle, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 31, ClickHandlerMode.Standard);
        }
        return new CdtStateChange(CdtState.PeerInitiated, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 0, 24, ClickHandlerMode.Disabled);
      }
      // With du clear the line is always Offline; dv only picks 2 or 0, and ef only adds AutoDrop.
      if (state.dv) {
        if (!state.ef) {
          return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[0], new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 36, ClickHandlerMode.Disabled);
        }
        return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), new RingAction[0], 2, 33, ClickHandlerMode.Disabled);
      }
      if (!state.ef) {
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
