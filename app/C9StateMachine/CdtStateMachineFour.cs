/*
 * Maps a previous call state plus a set of boolean flags to the transition that should follow, as
 * a CdtStateChange. That result holds a next state, transition actions, a CrAction, ring actions,
 * two numbers and a click handler mode. All the work is one static method that reads only the
 * CdtStatePreconditions passed in, so there is no shared state, no required call order, and each
 * call builds a fresh result. The tag of the previous state selects a block of nested flag tests,
 * and the first matching return wins. Any block that breaks out of the switch lands on a single
 * shared Invalid result. Six tags have rules; Active and any tag not listed always end at Invalid.
 */
using System;
using Microsoft.FSharp.Core;


namespace C9StateMachine
{
  /// <summary>
  /// The class keeps no instance state; GetState is static and depends only on its argument, so
  /// callers never need an instance.
  /// </summary>
  [Serializable]
  public class CdtStateMachineFour
  {
   

    /// <summary>
    /// Maps a device mode plus the flags allActivePeerNormalHold, hasFarEnd, inConf, gwChannel, peerConfHold, peerMicOn, selfHold and selfMicOn to one CdtStateChange.
    /// Checks run in a fixed order, and the first branch that matches returns. Any combination that
    /// no branch accepts falls through to the Invalid result at the end. The ring action array is
    /// always empty on every path. The first number is 4 exactly when hasFarEnd and inConf are both true, and
    /// 0 otherwise.
    /// </summary>
    public static CdtStateChange GetState(CdtStatePreconditions state)
    {

      // Within each mode, gwChannel is read only once inConf is false. It chooses between the
      // AllBusy/AllHeld/UBusy/IHold/AllHold results and the Initiated/PeerInitiated/URing results.
      switch (state.previousState.Tag)
      {
        // Previous state Active accepts no flag combination and goes straight to the Invalid
        // fallback.
        case CdtState.Tags.Active: // DmEmpty
          break;
        case CdtState.Tags.AllBusy: // DmNull
          // For previous state AllBusy, the three non-conference results all need selfHold false
          // and selfMicOn true. Only hasFarEnd and gwChannel then pick between Offline, Initiated
          // and AllBusy with AutoDrop.
          if (state.hasFarEnd == true)
          {
            // Once selfHold is false, selfMicOn true wins before allActivePeerNormalHold and
            // peerConfHold are read. For example, allActivePeerNormalHold true, peerConfHold true
            // and selfMicOn true still yields AllBusy with CanHold and numbers 4 and 2.
            if (state.inConf == true)
            {
              // selfHold is tested before allActivePeerNormalHold and selfMicOn. With selfHold set and allActivePeerNormalHold set, the result also needs peerConfHold
              // false and selfMicOn true. Otherwise nothing below matches, and the call ends at the
              // Invalid fallback rather than at the selfMicOn branch on line 42.
              if (state.selfHold == true)
              {
                if (state.allActivePeerNormalHold == true)
                {
                  if (state.peerConfHold == false && state.selfMicOn == true)
                  {
                    return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.Hold, CrUcid.None), Array.Empty<RingAction>(), 4, 4, ClickHandlerMode.Standard);
                  }
                }
                else if (state.selfMicOn == true)
                {
                  // Reached with selfHold true, allActivePeerNormalHold false and selfMicOn true.
                  // peerConfHold is not read on this route, so IHold with 4 and 3 results whether
                  // or not it is set.
                  return new CdtStateChange(CdtState.IHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.Hold, CrUcid.None), Array.Empty<RingAction>(), 4, 3, ClickHandlerMode.Standard);
                }
              }
              else if (state.selfMicOn == true)
              {
                // This is the only result in the AllBusy block whose CrAction is Cr.Event with
                // Barge instead of Cr.Stop. It is also the only one in that block that offers
                // CanHold.
                return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), Array.Empty<RingAction>(), 4, 2, ClickHandlerMode.Standard);
              }
              else if (state.allActivePeerNormalHold == true)
              {
                // allActivePeerNormalHold true with selfHold and selfMicOn both false. If
                // peerConfHold is true here nothing returns and the call ends at Invalid. That
                // differs from the final else below, which gives UConferenceHold only when
                // allActivePeerNormalHold is false.
                if (state.peerConfHold == false)
                {
                  return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), Array.Empty<RingAction>(), 4, 7, ClickHandlerMode.Standard);
                }
              }
              else if (state.peerConfHold == false)
              {
                // Every flag read on this route is false except hasFarEnd and inConf. peerMicOn is
                // never consulted anywhere in the AllBusy block.
                return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), Array.Empty<RingAction>(), 4, 5, ClickHandlerMode.Standard);
              }
              else
              {
                // The peerConfHold-true case with allActivePeerNormalHold false and selfMicOn false. This is one of three results with
                // first number 4 whose clicks are disabled. All three are UConferenceHold.
                return new CdtStateChange(CdtState.UConferenceHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), Array.Empty<RingAction>(), 4, 6, ClickHandlerMode.Disabled);
              }
            }
            else if (state.gwChannel == true)
            {
              // hasFarEnd true, inConf false, gwChannel true. If selfHold is set or selfMicOn is
              // clear, the call falls to Invalid rather than trying the non-gateway branch below.
              if (state.selfHold == false && state.selfMicOn == true)
              {
                return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 8, ClickHandlerMode.Disabled);
              }
            }
            else if (state.selfHold == false && state.selfMicOn == true)
            {
              // The transition actions are listed as AutoDrop then HsStop, and the array keeps
              // that order for the caller. The gateway branch above carries AutoDrop alone.
              return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 9, ClickHandlerMode.Disabled);
            }
          }
          else if (state.selfHold == false && state.selfMicOn == true)
          {
            // hasFarEnd clear. The line drops to Offline only when selfHold is false and selfMicOn is true. Other
            // flags are not read.
            return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 10, ClickHandlerMode.Disabled);
          }
          // Every unmatched AllBusy combination breaks here and receives the Invalid result built
          // after the switch.
          break;
        case CdtState.Tags.AllHeld: // DmOnline
          // For DmOnline, allActivePeerNormalHold splits the table. Several different routes give the same
          // AllBusy/CanHold result with second number 29, so an edit to one route does not change
          // the others.
          if (state.allActivePeerNormalHold == true)
          {
            if (state.hasFarEnd == true)
            {
              if (state.inConf == true)
              {
                if (state.peerConfHold == true)
                {
                  // With peerConfHold set, only selfHold false and selfMicOn true is accepted. peerMicOn is not consulted on
                  // this path.
                  if (state.selfHold == false && state.selfMicOn == true)
                  {
                    return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.Create), Array.Empty<RingAction>(), 4, 29, ClickHandlerMode.Standard);
                  }
                }
                else if (state.peerMicOn == true)
                {
                  // The peerConfHold-clear, peerMicOn-set path. Here selfMicOn alone picks AllBusy (29) or AllHeld (27),
                  // provided selfHold is false.
                  if (state.selfHold == false)
                  {
                    if (state.selfMicOn == true)
                    {
                      return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.Create), Array.Empty<RingAction>(), 4, 29, ClickHandlerMode.Standard);
                    }
                    else
                    {
                      // selfMicOn clear with peerMicOn set and selfHold false gives AllHeld with a
                      // CrAction of all None. Its conference sibling above, with selfMicOn set,
                      // starts a hold instead.
                      return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 27, ClickHandlerMode.Standard);
                    }
                  }
                }
                else if (state.selfHold == false && state.selfMicOn == true)
                {
                  // peerConfHold and peerMicOn both clear. selfHold false with selfMicOn true
                  // again gives AllBusy with 4 and 29. That makes five returns in this block with
                  // this same result.
                  return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.Create), Array.Empty<RingAction>(), 4, 29, ClickHandlerMode.Standard);
                }
              }
              else if (state.gwChannel == true)
              {
                // Every flag must match exactly for AllHeld. This is the only DmOnline result that
                // reaches AllHeld with inConf clear.
                if (state.peerConfHold == false && state.peerMicOn == true && state.selfHold == false && state.selfMicOn == false)
                {
                  return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 30, ClickHandlerMode.Disabled);
                }
              }
              else if (state.peerConfHold == false && state.peerMicOn == true && state.selfHold == false && state.selfMicOn == false)
              {
                // The four flags match the gateway branch above exactly. Only gwChannel being
                // false turns the result into PeerInitiated with HsStop and second number 31.
                return new CdtStateChange(CdtState.PeerInitiated, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 31, ClickHandlerMode.Disabled);
              }
            }
            else if (state.peerConfHold == false && state.peerMicOn == true && state.selfHold == false && state.selfMicOn == false)
            {
              // With hasFarEnd clear, the same four-flag pattern yields Offline, and inConf and
              // gwChannel are not read. This is the only result in the AllHeld block whose
              // CrAction carries CrUcid.Clear.
              return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 32, ClickHandlerMode.Disabled);
            }
          }
          else if (state.hasFarEnd == true && state.inConf == true)
          {
            // With allActivePeerNormalHold false, peerMicOn is never read, and hasFarEnd or inConf
            // being false sends the call to Invalid. Example: peerConfHold false, selfHold false,
            // selfMicOn false gives UBusy with 4 and 28.
            if (state.peerConfHold == true)
            {
              if (state.selfHold == false && state.selfMicOn == true)
              {
                return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.Create), Array.Empty<RingAction>(), 4, 29, ClickHandlerMode.Standard);
              }
            }
            else if (state.selfHold == false)
            {
              if (state.selfMicOn == true)
              {
                return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.Create), Array.Empty<RingAction>(), 4, 29, ClickHandlerMode.Standard);
              }
              else
              {
                return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 28, ClickHandlerMode.Standard);
              }
            }
          }
          // Combinations the AllHeld block does not accept break here to the Invalid result.
          break;
        case CdtState.Tags.AllHold: // DmSomething1
          // For previous state AllHold, the non-conference routes require selfHold and selfMicOn
          // both true. That is the reverse of the AllBusy block, which requires selfHold false.
          if (state.hasFarEnd == true)
          {
            if (state.inConf == true)
            {
              // For DmSomething1 with hasFarEnd and inConf set, peerConfHold must be clear and selfMicOn set before anything
              // else is looked at.
              if (state.peerConfHold == false && state.selfMicOn == true)
              {
                if (state.peerMicOn == true)
                {
                  // With peerMicOn set, allActivePeerNormalHold picks between AllHold with 42 and
                  // IHold with 45 when selfHold is true. With selfHold false the result is AllBusy
                  // with 44 either way.
                  if (state.selfHold == true)
                  {
                    if (state.allActivePeerNormalHold == true)
                    {
                      return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 42, ClickHandlerMode.Standard);
                    }
                    else
                    {
                      return new CdtStateChange(CdtState.IHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 45, ClickHandlerMode.Standard);
                    }
                  }
                  else
                  {
                    return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.None), Array.Empty<RingAction>(), 4, 44, ClickHandlerMode.Standard);
                  }
                }
                else if (state.selfHold == true)
                {
                  // peerMicOn clear and selfHold true. Here allActivePeerNormalHold false yields
                  // AllHold with 43, the opposite polarity from the peerMicOn-set route above.
                  // allActivePeerNormalHold true falls through to Invalid.
                  if (state.allActivePeerNormalHold == false)
                  {
                    return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 43, ClickHandlerMode.Standard);
                  }
                }
                else
                {
                  // Same result as the peerMicOn-set case with selfHold false, numbers 4 and 44.
                  // So peerMicOn has no effect when selfHold is clear.
                  return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.None), Array.Empty<RingAction>(), 4, 44, ClickHandlerMode.Standard);
                }
              }
            }
            else if (state.selfHold == true && state.selfMicOn == true)
            {
              // gwChannel keeps the line in AllHold with AutoDrop only (0, 46). Without it the
              // result moves to Initiated with AutoDrop and HsStop (0, 47). Neither result issues
              // a Cr operation.
              if (state.gwChannel == true)
              {
                return new CdtStateChange(CdtState.AllHold, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 46, ClickHandlerMode.Disabled);
              }
              else
              {
                return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 47, ClickHandlerMode.Disabled);
              }
            }
          }
          else if (state.selfHold == true && state.selfMicOn == true)
          {
            // hasFarEnd clear: selfHold and selfMicOn both true give Offline with 48. inConf,
            // gwChannel and the peer flags are not read.
            return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 48, ClickHandlerMode.Disabled);
          }
          // Unmatched AllHold combinations break to the Invalid result.
          break;
        case CdtState.Tags.IHold: // DmHold
          if (state.allActivePeerNormalHold == true)
          {
            // With allActivePeerNormalHold set, DmHold accepts only this single exact combination. Every other
            // combination is Invalid.
            if (state.hasFarEnd == true && state.inConf == true && state.peerConfHold == false && state.peerMicOn == true && state.selfHold == true && state.selfMicOn == true)
            {
              return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 37, ClickHandlerMode.Standard);
            }
          }
          else if (state.hasFarEnd == true)
          {
            if (state.inConf == true)
            {
              // On the conference route selfMicOn must be set; selfMicOn clear falls to Invalid.
              // peerConfHold is read only on the last sub-branch, when peerMicOn is clear and
              // selfHold is set.
              if (state.selfMicOn == true)
              {
                if (state.peerMicOn == true)
                {
                  if (state.selfHold == true)
                  {
                    return new CdtStateChange(CdtState.IHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 34, ClickHandlerMode.Standard);
                  }
                  else
                  {
                    // selfHold false gives AllBusy with 4 and 35 whether peerMicOn is set or not.
                    // The next branch repeats the same result for peerMicOn clear.
                    return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.None), Array.Empty<RingAction>(), 4, 35, ClickHandlerMode.Standard);
                  }
                }
                else if (state.selfHold == false)
                {
                  return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.None), Array.Empty<RingAction>(), 4, 35, ClickHandlerMode.Standard);
                }
                else if (state.peerConfHold == false)
                {
                  // peerMicOn clear, selfHold set, peerConfHold clear gives AllHold with 36. With
                  // peerConfHold set instead, nothing matches and the result is Invalid.
                  return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 36, ClickHandlerMode.Standard);
                }
              }
            }
            else if (state.selfHold == true && state.selfMicOn == true)
            {
              // This has the same shape as the AllHold block, but the gateway branch keeps IHold
              // rather than AllHold. The numbers are 38 and 39.
              if (state.gwChannel == true)
              {
                return new CdtStateChange(CdtState.IHold, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 38, ClickHandlerMode.Disabled);
              }
              else
              {
                return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 39, ClickHandlerMode.Disabled);
              }
            }
          }
          else if (state.selfHold == true && state.selfMicOn == true)
          {
            // With hasFarEnd clear, only selfHold and selfMicOn both set are accepted, giving
            // Offline with 40. Everything else in the IHold block breaks to Invalid.
            return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 40, ClickHandlerMode.Disabled);
          }
          break;
        case CdtState.Tags.UBusy: // DmResume
          // DmResume and DmSomething2 both accept allActivePeerNormalHold set only with hasFarEnd and inConf set and peerConfHold, selfHold and selfMicOn
          // all clear. Both map that to AllHeld, with second numbers 14 and 24.
          if (state.allActivePeerNormalHold == true)
          {
            if (state.hasFarEnd == true && state.inConf == true && state.peerConfHold == false && state.selfHold == false && state.selfMicOn == false)
            {
              return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 14, ClickHandlerMode.Standard);
            }
          }
          else if (state.hasFarEnd == true)
          {
            // With selfHold set, DmResume never matches under hasFarEnd. It ends at the Invalid fallback.
            if (state.selfHold == false)
            {
              if (state.inConf == true)
              {
                if (state.peerConfHold == true)
                {
                  // peerConfHold set with selfMicOn clear gives UConferenceHold with clicks
                  // disabled (4, 15). With selfMicOn set the call falls through to Invalid.
                  if (state.selfMicOn == false)
                  {
                    return new CdtStateChange(CdtState.UConferenceHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 15, ClickHandlerMode.Disabled);
                  }
                }
                else if (state.selfMicOn == true)
                {
                  // This result is AllBusy with CanHold and a Cr.Start, Barge and Create action,
                  // numbers 4 and 13. The UConferenceHold block has no counterpart: selfMicOn set
                  // there goes to Invalid.
                  return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Barge, CrUcid.Create), Array.Empty<RingAction>(), 4, 13, ClickHandlerMode.Standard);
                }
                else
                {
                  return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 12, ClickHandlerMode.Standard);
                }
              }
              else if (state.peerConfHold == false && state.selfMicOn == false)
              {
                // gwChannel and peerMicOn form a four-way choice once peerConfHold and selfMicOn
                // are clear. Both set gives UBusy (16), gateway only gives URing (17), peer mic
                // only gives PeerInitiated (18), and neither gives Idle (19).
                if (state.gwChannel == true)
                {
                  if (state.peerMicOn == true)
                  {
                    return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 16, ClickHandlerMode.Disabled);
                  }
                  else
                  {
                    return new CdtStateChange(CdtState.URing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 17, ClickHandlerMode.Disabled);
                  }
                }
                else if (state.peerMicOn == true)
                {
                  return new CdtStateChange(CdtState.PeerInitiated, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 18, ClickHandlerMode.Disabled);
                }
                else
                {
                  // Idle is the only result with first number 0 that keeps
                  // ClickHandlerMode.Standard. Every other 0 result, including Invalid, has clicks
                  // disabled.
                  return new CdtStateChange(CdtState.Idle, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 19, ClickHandlerMode.Standard);
                }
              }
            }
          }
          else if (state.peerConfHold == false && state.peerMicOn == false && state.selfHold == false && state.selfMicOn == false)
          {
            // With hasFarEnd clear, all four of peerConfHold, peerMicOn, selfHold and selfMicOn
            // must be false to reach Offline with 20. inConf and gwChannel are not read.
            return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 20, ClickHandlerMode.Disabled);
          }
          // Unmatched UBusy combinations break to the Invalid result.
          break;
        case CdtState.Tags.UConferenceHold: // DmSomething2
          if (state.allActivePeerNormalHold == true)
          {
            if (state.hasFarEnd == true && state.inConf == true && state.peerConfHold == false && state.selfHold == false && state.selfMicOn == false)
            {
              return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 24, ClickHandlerMode.Standard);
            }
          }
          else if (state.hasFarEnd == true)
          {
            // With hasFarEnd set, the UConferenceHold block has no route for inConf clear, so
            // gwChannel is never read here. peerMicOn is not read on this route either.
            if (state.inConf == true && state.selfHold == false)
            {
              if (state.peerConfHold == true)
              {
                if (state.selfMicOn == false)
                {
                  return new CdtStateChange(CdtState.UConferenceHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 22, ClickHandlerMode.Disabled);
                }
              }
              else if (state.selfMicOn == false)
              {
                // peerConfHold clear and selfMicOn clear give UBusy with 23. selfMicOn set on
                // either sub-branch leaves the block with Invalid.
                return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 23, ClickHandlerMode.Standard);
              }
            }
          }
          else if (state.peerConfHold == true && state.peerMicOn == true && state.selfHold == false && state.selfMicOn == false)
          {
            // With hasFarEnd clear, this needs peerConfHold and peerMicOn set and both self flags
            // clear. The result is Offline with 25, and its CrAction carries CrUcid.None where the
            // other Offline results carry CrUcid.Clear.
            return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 25, ClickHandlerMode.Disabled);
          }
          break;
        // Tags without a case block also break here and get the Invalid result.
        default:
          break;
      }

       // The single fallback for every break above: Invalid state, no actions, an all-None
       // CrAction, both numbers 0 and clicks disabled.
       return new CdtStateChange(CdtState.Invalid, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 0, ClickHandlerMode.Disabled);

    }
  }

 }
