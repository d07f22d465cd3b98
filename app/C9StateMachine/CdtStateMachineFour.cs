using System;
using Microsoft.FSharp.Core;


namespace C9StateMachine
{
  [Serializable]
  public class CdtStateMachineFour
  {
   

    /// <summary>
    /// Maps a device mode plus the flags dn, du, dv, dr, eb, ec, ee and ef to one CdtStateChange.
    /// Checks run in a fixed order, and the first branch that matches returns. Any combination that
    /// no branch accepts falls through to the Invalid result at the end. The ring action array is
    /// always empty on every path. The first number is 4 exactly when du and dv are both true, and
    /// 0 otherwise.
    /// </summary>
    public static CdtStateChange GetState(CdtStatePreconditions state)
    {

      // Within each mode, dr is read only once dv is false. It chooses between the
      // AllBusy/AllHeld/UBusy/IHold/AllHold results and the Initiated/PeerInitiated/URing results.
      switch (state.dm.Tag)
      {
        // DmEmpty never produces a transition. It always reaches the Invalid fallback.
        case CdtState.Tags.Active: // DmEmpty
          break;
        case CdtState.Tags.AllBusy: // DmNull
          if (state.du == true)
          {
            if (state.dv == true)
            {
              // ee is tested before dn and ef. With ee set and dn set, the result also needs eb
              // false and ef true. Otherwise nothing below matches, and the call ends at the
              // Invalid fallback rather than at the ef branch on line 42.
              if (state.ee == true)
              {
                if (state.dn == true)
                {
                  if (state.eb == false && state.ef == true)
                  {
                    return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.Hold, CrUcid.None), Array.Empty<RingAction>(), 4, 4, ClickHandlerMode.Standard);
                  }
                }
                else if (state.ef == true)
                {
                  return new CdtStateChange(CdtState.IHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.Hold, CrUcid.None), Array.Empty<RingAction>(), 4, 3, ClickHandlerMode.Standard);
                }
              }
              else if (state.ef == true)
              {
                return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), Array.Empty<RingAction>(), 4, 2, ClickHandlerMode.Standard);
              }
              else if (state.dn == true)
              {
                if (state.eb == false)
                {
                  return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), Array.Empty<RingAction>(), 4, 7, ClickHandlerMode.Standard);
                }
              }
              else if (state.eb == false)
              {
                return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), Array.Empty<RingAction>(), 4, 5, ClickHandlerMode.Standard);
              }
              else
              {
                // The eb-true case with dn false and ef false. This is one of three results with
                // first number 4 whose clicks are disabled. All three are UConferenceHold.
                return new CdtStateChange(CdtState.UConferenceHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), Array.Empty<RingAction>(), 4, 6, ClickHandlerMode.Disabled);
              }
            }
            else if (state.dr == true)
            {
              if (state.ee == false && state.ef == true)
              {
                return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 8, ClickHandlerMode.Disabled);
              }
            }
            else if (state.ee == false && state.ef == true)
            {
              return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 9, ClickHandlerMode.Disabled);
            }
          }
          else if (state.ee == false && state.ef == true)
          {
            // du clear. The line drops to Offline only when ee is false and ef is true. Other
            // flags are not read.
            return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear), Array.Empty<RingAction>(), 0, 10, ClickHandlerMode.Disabled);
          }
          break;
        case CdtState.Tags.AllHeld: // DmOnline
          // For DmOnline, dn splits the table. Several different routes give the same
          // AllBusy/CanHold result with second number 29, so an edit to one route does not change
          // the others.
          if (state.dn == true)
          {
            if (state.du == true)
            {
              if (state.dv == true)
              {
                if (state.eb == true)
                {
                  // With eb set, only ee false and ef true is accepted. ec is not consulted on
                  // this path.
                  if (state.ee == false && state.ef == true)
                  {
                    return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.Create), Array.Empty<RingAction>(), 4, 29, ClickHandlerMode.Standard);
                  }
                }
                else if (state.ec == true)
                {
                  // The eb-clear, ec-set path. Here ef alone picks AllBusy (29) or AllHeld (27),
                  // provided ee is false.
                  if (state.ee == false)
                  {
                    if (state.ef == true)
                    {
                      return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.Create), Array.Empty<RingAction>(), 4, 29, ClickHandlerMode.Standard);
                    }
                    else
                    {
                      return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 27, ClickHandlerMode.Standard);
                    }
                  }
                }
                else if (state.ee == false && state.ef == true)
                {
                  return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.Create), Array.Empty<RingAction>(), 4, 29, ClickHandlerMode.Standard);
                }
              }
              else if (state.dr == true)
              {
                // Every flag must match exactly for AllHeld. This is the only DmOnline result that
                // reaches AllHeld with dv clear.
                if (state.eb == false && state.ec == true && state.ee == false && state.ef == false)
                {
                  return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 30, ClickHandlerMode.Disabled);
                }
              }
              else if (state.eb == false && state.ec == true && state.ee == false && state.ef == false)
              {
                return new CdtStateChange(CdtState.PeerInitiated, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 31, ClickHandlerMode.Disabled);
              }
            }
            else if (state.eb == false && state.ec == true && state.ee == false && state.ef == false)
            {
              // This case clears the UCID while leaving the reference and event as None. Other
              // offline results in this mode do not do that.
              return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 32, ClickHandlerMode.Disabled);
            }
          }
          else if (state.du == true && state.dv == true)
          {
            if (state.eb == true)
            {
              if (state.ee == false && state.ef == true)
              {
                return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.Create), Array.Empty<RingAction>(), 4, 29, ClickHandlerMode.Standard);
              }
            }
            else if (state.ee == false)
            {
              if (state.ef == true)
              {
                return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.Create), Array.Empty<RingAction>(), 4, 29, ClickHandlerMode.Standard);
              }
              else
              {
                return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 28, ClickHandlerMode.Standard);
              }
            }
          }
          break;
        case CdtState.Tags.AllHold: // DmSomething1
          if (state.du == true)
          {
            if (state.dv == true)
            {
              // For DmSomething1 with du and dv set, eb must be clear and ef set before anything
              // else is looked at.
              if (state.eb == false && state.ef == true)
              {
                if (state.ec == true)
                {
                  if (state.ee == true)
                  {
                    if (state.dn == true)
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
                else if (state.ee == true)
                {
                  if (state.dn == false)
                  {
                    return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 43, ClickHandlerMode.Standard);
                  }
                }
                else
                {
                  return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.None), Array.Empty<RingAction>(), 4, 44, ClickHandlerMode.Standard);
                }
              }
            }
            else if (state.ee == true && state.ef == true)
            {
              if (state.dr == true)
              {
                return new CdtStateChange(CdtState.AllHold, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 46, ClickHandlerMode.Disabled);
              }
              else
              {
                return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 47, ClickHandlerMode.Disabled);
              }
            }
          }
          else if (state.ee == true && state.ef == true)
          {
            return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 48, ClickHandlerMode.Disabled);
          }
          break;
        case CdtState.Tags.IHold: // DmHold
          if (state.dn == true)
          {
            // With dn set, DmHold accepts only this single exact combination. Every other
            // combination is Invalid.
            if (state.du == true && state.dv == true && state.eb == false && state.ec == true && state.ee == true && state.ef == true)
            {
              return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 37, ClickHandlerMode.Standard);
            }
          }
          else if (state.du == true)
          {
            if (state.dv == true)
            {
              if (state.ef == true)
              {
                if (state.ec == true)
                {
                  if (state.ee == true)
                  {
                    return new CdtStateChange(CdtState.IHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 34, ClickHandlerMode.Standard);
                  }
                  else
                  {
                    return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.None), Array.Empty<RingAction>(), 4, 35, ClickHandlerMode.Standard);
                  }
                }
                else if (state.ee == false)
                {
                  return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.None), Array.Empty<RingAction>(), 4, 35, ClickHandlerMode.Standard);
                }
                else if (state.eb == false)
                {
                  return new CdtStateChange(CdtState.AllHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 36, ClickHandlerMode.Standard);
                }
              }
            }
            else if (state.ee == true && state.ef == true)
            {
              if (state.dr == true)
              {
                return new CdtStateChange(CdtState.IHold, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 38, ClickHandlerMode.Disabled);
              }
              else
              {
                return new CdtStateChange(CdtState.Initiated, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 39, ClickHandlerMode.Disabled);
              }
            }
          }
          else if (state.ee == true && state.ef == true)
          {
            return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 40, ClickHandlerMode.Disabled);
          }
          break;
        case CdtState.Tags.UBusy: // DmResume
          // DmResume and DmSomething2 both accept dn set only with du and dv set and eb, ee and ef
          // all clear. Both map that to AllHeld, with second numbers 14 and 24.
          if (state.dn == true)
          {
            if (state.du == true && state.dv == true && state.eb == false && state.ee == false && state.ef == false)
            {
              return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 14, ClickHandlerMode.Standard);
            }
          }
          else if (state.du == true)
          {
            // With ee set, DmResume never matches under du. It ends at the Invalid fallback.
            if (state.ee == false)
            {
              if (state.dv == true)
              {
                if (state.eb == true)
                {
                  if (state.ef == false)
                  {
                    return new CdtStateChange(CdtState.UConferenceHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 15, ClickHandlerMode.Disabled);
                  }
                }
                else if (state.ef == true)
                {
                  return new CdtStateChange(CdtState.AllBusy, new CdtTransitionAction[] { CdtTransitionAction.CanHold }, new CrAction(Cr.Start, CrEvent.Barge, CrUcid.Create), Array.Empty<RingAction>(), 4, 13, ClickHandlerMode.Standard);
                }
                else
                {
                  return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 12, ClickHandlerMode.Standard);
                }
              }
              else if (state.eb == false && state.ef == false)
              {
                if (state.dr == true)
                {
                  if (state.ec == true)
                  {
                    return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 16, ClickHandlerMode.Disabled);
                  }
                  else
                  {
                    return new CdtStateChange(CdtState.URing, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 17, ClickHandlerMode.Disabled);
                  }
                }
                else if (state.ec == true)
                {
                  return new CdtStateChange(CdtState.PeerInitiated, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 18, ClickHandlerMode.Disabled);
                }
                else
                {
                  // Idle is the only result whose first number is 0 that still uses standard click
                  // handling.
                  return new CdtStateChange(CdtState.Idle, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 19, ClickHandlerMode.Standard);
                }
              }
            }
          }
          else if (state.eb == false && state.ec == false && state.ee == false && state.ef == false)
          {
            return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), Array.Empty<RingAction>(), 0, 20, ClickHandlerMode.Disabled);
          }
          break;
        case CdtState.Tags.UConferenceHold: // DmSomething2
          if (state.dn == true)
          {
            if (state.du == true && state.dv == true && state.eb == false && state.ee == false && state.ef == false)
            {
              return new CdtStateChange(CdtState.AllHeld, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 24, ClickHandlerMode.Standard);
            }
          }
          else if (state.du == true)
          {
            if (state.dv == true && state.ee == false)
            {
              if (state.eb == true)
              {
                if (state.ef == false)
                {
                  return new CdtStateChange(CdtState.UConferenceHold, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 22, ClickHandlerMode.Disabled);
                }
              }
              else if (state.ef == false)
              {
                return new CdtStateChange(CdtState.UBusy, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 4, 23, ClickHandlerMode.Standard);
              }
            }
          }
          else if (state.eb == true && state.ec == true && state.ee == false && state.ef == false)
          {
            return new CdtStateChange(CdtState.Offline, new CdtTransitionAction[] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 25, ClickHandlerMode.Disabled);
          }
          break;
        default:
          break;
      }

       // Shared fallback for DmEmpty, the default case, and every flag combination that a mode's
       // branches leave unmatched. Both numbers are 0 and clicks are disabled. Callers can tell
       // this result apart by CdtState.Invalid.
       return new CdtStateChange(CdtState.Invalid, Array.Empty<CdtTransitionAction>(), new CrAction(Cr.None, CrEvent.None, CrUcid.None), Array.Empty<RingAction>(), 0, 0, ClickHandlerMode.Disabled);

    }
  }

 }
