/*
 * Maps a trigger tag plus a set of boolean call flags to a CdtStateChange through a fixed decision
 * tree, and keeps nothing between calls. GetState switches on state.Trigger.Tag and then walks
 * nested flag tests in a fixed order; the first branch that matches returns a newly built result.
 * Any break, and any tag not listed, falls through to a shared Invalid result at the end. Each
 * result bundles a target CdtState, a transition-action array, a CrAction, an empty RingAction
 * array, two integers and a click-handler mode. Because nothing is stored, calls do not depend on
 * one another.
 */
using System;

using c9m = C9StateMachine;
using crm = C9StateMachine;
using String = System.String;


namespace C9StateMachine

{
    /// <summary>
    /// The class has no fields, so instances carry no data and all behaviour sits in the static
    /// GetState.
    /// </summary>
    [Serializable]
    public class CdtStateMachineThree
    {

        /// <summary>
        /// Reads only the flags on state and never returns null: every path either returns from a
        /// branch or reaches the Invalid fallback. The order of the tests decides the outcome,
        /// because an earlier test shadows every later one, so moving a check changes which result
        /// wins. The first integer is 3 on every result reached with UserConnected, LineConnected
        /// and AgentConnected all true, and 0 otherwise. The second integer differs on every result
        /// and is 0 only on the fallback, so it tells which branch produced the result. Each return
        /// builds new arrays.
        /// </summary>
        public static c9m.CdtStateChange GetState(c9m.CdtStatePreconditions state)
        {
            // Only tags 1, 18, 19, 21, 2, 8 and 3 are handled, and any other value gets the
            // Invalid result. Every case block ends in a return or a break, so control never runs
            // on into the next case.
            switch (state.Trigger.Tag)
            {
            case 1:
                {
                  // Under tag 1, Transfer rules out every outcome. PeerAvailable is never read
                  // anywhere in this tag.
                  if (state.Transfer)
                  {
                      break;
                  }
                  // Fully connected path: every result in this block carries 3 as its first
                  // integer, against 0 on the partial-connection path below.
                  if (state.UserConnected && state.LineConnected && state.AgentConnected)
                  {
                      // A local hold needs active media, otherwise the result is Invalid. With
                      // media active, PeerHeld and Conference then pick IHold or AllHold.
                      if (state.LocalHold)
                      {
                          if (!state.MediaActive)
                          {
                              break;
                          }
                          // Peer not held gives IHold with a Stop/Hold CrAction. A held peer goes
                          // on to the conference test below.
                          if (!state.PeerHeld)
                          {
                              return new c9m.CdtStateChange(c9m.CdtState.IHold, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.Stop, crm.CrEvent.Hold, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 3, c9m.ClickHandlerMode.Standard);
                          }
                          // A held peer outside a conference gives AllHold (3, 4). A held peer
                          // inside a conference reaches the break below and yields Invalid.
                          if (!state.Conference)
                          {
                              return new c9m.CdtStateChange(c9m.CdtState.AllHold, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.Stop, crm.CrEvent.Hold, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 4, c9m.ClickHandlerMode.Standard);
                          }
                          break;
                      }
                      // With no local hold, active media wins before PeerHeld or Conference is
                      // looked at. The result is AllBusy with CanHold and a Barge event, whatever
                      // those two flags say.
                      if (state.MediaActive)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.AllBusy, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.CanHold},
                                                      new crm.CrAction(crm.Cr.Event, crm.CrEvent.Barge, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 2, c9m.ClickHandlerMode.Standard);
                      }
                      // From here media is inactive. All three remaining results share
                      // Stop/UserRelease/Clear and differ in target state, second integer and
                      // click mode. Example: PeerHeld false and Conference false gives UBusy (3,
                      // 5).
                      if (!state.PeerHeld)
                      {
                          if (!state.Conference)
                          {
                              return new c9m.CdtStateChange(c9m.CdtState.UBusy, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.Stop, crm.CrEvent.UserRelease, crm.CrUcid.Clear),
                                                      new c9m.RingAction[] {},
                                                      3, 5, c9m.ClickHandlerMode.Standard);
                          }
                          // A conference with the peer not held is the only result in this block
                          // with a Disabled click mode.
                          return new c9m.CdtStateChange(c9m.CdtState.UConferenceHold, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.Stop, crm.CrEvent.UserRelease, crm.CrUcid.Clear),
                                                      new c9m.RingAction[] {},
                                                      3, 6, c9m.ClickHandlerMode.Disabled);
                      }
                      // Peer held without a conference gives AllHeld (3, 7). Peer held inside a
                      // conference falls to the break and yields Invalid.
                      if (!state.Conference)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.AllHeld, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.Stop, crm.CrEvent.UserRelease, crm.CrUcid.Clear),
                                                      new c9m.RingAction[] {},
                                                      3, 7, c9m.ClickHandlerMode.Standard);
                      }
                      break;
                  }
                  // Partial connection: the result needs active media and no local hold.
                  // Conference and PeerHeld are not checked anywhere on this path.
                  if (state.LocalHold || !state.MediaActive)
                  {
                      break;
                  }
                  // A dropped line takes precedence over the user, agent and peer flags. Example:
                  // UserConnected true, LineConnected false and MediaActive true give Offline (0,
                  // 12) with AutoDrop and HsStop.
                  if (!state.LineConnected)
                  {
                      return new c9m.CdtStateChange(c9m.CdtState.Offline, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.AutoDrop, c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.Stop, crm.CrEvent.AutoRelease, crm.CrUcid.Clear),
                                                      new c9m.RingAction[] {},
                                                      0, 12, c9m.ClickHandlerMode.Disabled);
                  }
                  // The line is connected but the fully connected case was already taken, so a
                  // connected user here means AgentConnected is false.
                  if (state.UserConnected)
                  {
                      // A connected peer gives AllBusy with all three Can* actions and a Barge
                      // event. This is the only tag-1 result that offers CanConfHold and
                      // CanXferHold.
                      if (state.PeerConnected)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.AllBusy, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.CanHold, c9m.CdtTransitionAction.CanConfHold, c9m.CdtTransitionAction.CanXferHold},
                                                      new crm.CrAction(crm.Cr.Event, crm.CrEvent.Barge, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 8, c9m.ClickHandlerMode.Standard);
                      }
                      // With no peer, the result is Initiated with AutoDrop and an
                      // AutoRelease/Clear CrAction, and clicks disabled.
                      return new c9m.CdtStateChange(c9m.CdtState.Initiated, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.AutoDrop},
                                                      new crm.CrAction(crm.Cr.Stop, crm.CrEvent.AutoRelease, crm.CrUcid.Clear),
                                                      new c9m.RingAction[] {},
                                                      0, 9, c9m.ClickHandlerMode.Disabled);
                  }
                  // Line connected and user absent: a connected agent yields Invalid. Only the
                  // case with neither user nor agent goes on.
                  if (state.AgentConnected)
                  {
                      break;
                  }
                  // Neither user nor agent is connected. A connected peer gives AllBusy (0, 10)
                  // with AutoDrop, otherwise the result is Initiated (0, 11) with AutoDrop and
                  // HsStop.
                  if (state.PeerConnected)
                  {
                      return new c9m.CdtStateChange(c9m.CdtState.AllBusy, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.AutoDrop},
                                                      new crm.CrAction(crm.Cr.Stop, crm.CrEvent.AutoRelease, crm.CrUcid.Clear),
                                                      new c9m.RingAction[] {},
                                                      0, 10, c9m.ClickHandlerMode.Disabled);
                  }
                  return new c9m.CdtStateChange(c9m.CdtState.Initiated, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.AutoDrop, c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.Stop, crm.CrEvent.AutoRelease, crm.CrUcid.Clear),
                                                      new c9m.RingAction[] {},
                                                      0, 11, c9m.ClickHandlerMode.Disabled);
                }

            case 18:
                {
                  // Under tag 18, Transfer or LocalHold rules out every outcome. Nearly every
                  // result in this tag has Cr.None and CrEvent.None.
                  if (state.Transfer || state.LocalHold)
                  {
                      break;
                  }
                  // A held peer is tested before connectivity, and it has exactly one accepted
                  // combination: fully connected, no conference and media inactive give AllHeld
                  // (3, 16). Every other held-peer case yields Invalid.
                  if (state.PeerHeld)
                  {
                      if (state.UserConnected && state.LineConnected && state.AgentConnected && !state.Conference && !state.MediaActive)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.AllHeld, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 16, c9m.ClickHandlerMode.Standard);
                      }
                      break;
                  }
                  // Peer not held and fully connected: Conference splits the path first, then
                  // MediaActive does.
                  if (state.UserConnected && state.LineConnected && state.AgentConnected)
                  {
                      if (state.Conference)
                      {
                          // In a conference with media inactive the result is UConferenceHold with
                          // clicks disabled. An active conference yields Invalid.
                          if (!state.MediaActive)
                          {
                              return new c9m.CdtStateChange(c9m.CdtState.UConferenceHold, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 17, c9m.ClickHandlerMode.Disabled);
                          }
                          break;
                      }
                      // With no conference, inactive media gives UBusy (3, 14). Active media gives
                      // AllBusy (3, 15), the only tag-18 result with a Start/Barge/Create
                      // CrAction.
                      if (!state.MediaActive)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.UBusy, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 14, c9m.ClickHandlerMode.Standard);
                      }
                      return new c9m.CdtStateChange(c9m.CdtState.AllBusy, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.CanHold},
                                                      new crm.CrAction(crm.Cr.Start, crm.CrEvent.Barge, crm.CrUcid.Create),
                                                      new c9m.RingAction[] {},
                                                      3, 15, c9m.ClickHandlerMode.Standard);
                  }
                  // Partial connection accepts inactive media only.
                  if (state.MediaActive)
                  {
                      break;
                  }
                  // A dropped line gives Offline only with no conference and no available peer.
                  // Its CrAction clears the UCID while Cr and the event stay None. Any other
                  // line-down mix yields Invalid.
                  if (!state.LineConnected)
                  {
                      if (!state.Conference && !state.PeerAvailable)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.Offline, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.Clear),
                                                      new c9m.RingAction[] {},
                                                      0, 24, c9m.ClickHandlerMode.Disabled);
                      }
                      break;
                  }
                  // The line is up but the connection is not full. A connected agent or an active
                  // conference yields Invalid, so later branches have line up, agent absent and no
                  // conference.
                  if (state.AgentConnected || state.Conference)
                  {
                      break;
                  }
                  // A connected peer with a connected user needs PeerAvailable to give UBusy (0,
                  // 18, Standard), otherwise the result is Invalid.
                  if (state.PeerConnected)
                  {
                      if (state.UserConnected)
                      {
                          if (state.PeerAvailable)
                          {
                              return new c9m.CdtStateChange(c9m.CdtState.UBusy, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 18, c9m.ClickHandlerMode.Standard);
                          }
                          break;
                      }
                      // A connected peer without a user gives UBusy (0, 20, Disabled) when
                      // available, or URing (0, 21) when not.
                      if (state.PeerAvailable)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.UBusy, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 20, c9m.ClickHandlerMode.Disabled);
                      }
                      return new c9m.CdtStateChange(c9m.CdtState.URing, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 21, c9m.ClickHandlerMode.Disabled);
                  }
                  // With no connected peer, an unavailable peer gives Idle with HsStop whatever
                  // UserConnected says. This is the only Idle result in the method.
                  if (!state.PeerAvailable)
                  {
                      return new c9m.CdtStateChange(c9m.CdtState.Idle, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 23, c9m.ClickHandlerMode.Standard);
                  }
                  // An available but unconnected peer always gives PeerInitiated with HsStop.
                  // UserConnected only picks the second integer, 19 with a user and 22 without.
                  if (state.UserConnected)
                  {
                      return new c9m.CdtStateChange(c9m.CdtState.PeerInitiated, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 19, c9m.ClickHandlerMode.Disabled);
                  }
                  return new c9m.CdtStateChange(c9m.CdtState.PeerInitiated, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 22, c9m.ClickHandlerMode.Disabled);
                }

            case 19:
                {
                  // Tag 19 rejects Transfer, LocalHold and active media up front, so no tag-19
                  // result is ever reached with MediaActive true.
                  if (state.Transfer || state.LocalHold || state.MediaActive)
                  {
                      break;
                  }
                  // A held peer gives AllHeld (3, 28) only when fully connected and outside a
                  // conference, otherwise the result is Invalid.
                  if (state.PeerHeld)
                  {
                      if (state.UserConnected && state.LineConnected && state.AgentConnected && !state.Conference)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.AllHeld, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 28, c9m.ClickHandlerMode.Standard);
                      }
                      break;
                  }
                  // Peer not held and fully connected: Conference picks UConferenceHold (Disabled)
                  // over UBusy (Standard). Both have an all-None CrAction.
                  if (state.UserConnected && state.LineConnected && state.AgentConnected)
                  {
                      if (state.Conference)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.UConferenceHold, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 26, c9m.ClickHandlerMode.Disabled);
                      }
                      return new c9m.CdtStateChange(c9m.CdtState.UBusy, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 27, c9m.ClickHandlerMode.Standard);
                  }
                  // Partial connection needs both an active conference and an available peer,
                  // otherwise the result is Invalid.
                  if (!state.Conference || !state.PeerAvailable)
                  {
                      break;
                  }
                  // Offline here uses CrUcid.None. Tags 1, 18, 2, 8 and 3 clear the UCID on their
                  // Offline results.
                  if (!state.LineConnected)
                  {
                      return new c9m.CdtStateChange(c9m.CdtState.Offline, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 31, c9m.ClickHandlerMode.Disabled);
                  }
                  // The line is up and the connection is not full, so AgentConnected is false
                  // here. Without a user the result is Invalid.
                  if (!state.UserConnected)
                  {
                      break;
                  }
                  // A connected peer gives UConferenceHold (0, 29), otherwise the result is
                  // PeerInitiated (0, 30) with HsStop.
                  if (state.PeerConnected)
                  {
                      return new c9m.CdtStateChange(c9m.CdtState.UConferenceHold, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 29, c9m.ClickHandlerMode.Disabled);
                  }
                  return new c9m.CdtStateChange(c9m.CdtState.PeerInitiated, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 30, c9m.ClickHandlerMode.Disabled);
                }

            case 21:
                {
                  // Tag 21 mirrors tag 19 with Transfer and Conference swapped: Conference is
                  // rejected here, Transfer is required on the partial path, and UTransferHold
                  // stands in for UConferenceHold.
                  if (state.Conference || state.LocalHold || state.MediaActive)
                  {
                      break;
                  }
                  if (state.PeerHeld)
                  {
                      // A held peer gives AllHeld (3, 35) only when fully connected and with no
                      // transfer, otherwise the result is Invalid.
                      if (state.UserConnected && state.LineConnected && state.AgentConnected && !state.Transfer)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.AllHeld, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 35, c9m.ClickHandlerMode.Standard);
                      }
                      break;
                  }
                  if (state.UserConnected && state.LineConnected && state.AgentConnected)
                  {
                      // Fully connected with the peer not held: a transfer gives UTransferHold
                      // (Disabled), otherwise the result is UBusy (Standard).
                      if (state.Transfer)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.UTransferHold, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 33, c9m.ClickHandlerMode.Disabled);
                      }
                      return new c9m.CdtStateChange(c9m.CdtState.UBusy, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 34, c9m.ClickHandlerMode.Standard);
                  }
                  // Partial connection needs an available peer and an active transfer, otherwise
                  // the result is Invalid.
                  if (!state.PeerAvailable || !state.Transfer)
                  {
                      break;
                  }
                  // Like tag 19, this Offline result carries CrUcid.None rather than Clear.
                  if (!state.LineConnected)
                  {
                      return new c9m.CdtStateChange(c9m.CdtState.Offline, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 38, c9m.ClickHandlerMode.Disabled);
                  }
                  // At this point the line is up and the agent is absent, so a missing user yields
                  // Invalid.
                  if (!state.UserConnected)
                  {
                      break;
                  }
                  // A connected peer gives UTransferHold (0, 36), otherwise the result is
                  // PeerInitiated (0, 37) with HsStop.
                  if (state.PeerConnected)
                  {
                      return new c9m.CdtStateChange(c9m.CdtState.UTransferHold, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 36, c9m.ClickHandlerMode.Disabled);
                  }
                  return new c9m.CdtStateChange(c9m.CdtState.PeerInitiated, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 37, c9m.ClickHandlerMode.Disabled);
                }

            case 2:
                {
                  // Under tag 2, Transfer or LocalHold rules out every outcome.
                  if (state.Transfer || state.LocalHold)
                  {
                      break;
                  }
                  if (state.UserConnected && state.LineConnected && state.AgentConnected)
                  {
                      // When fully connected, active media wins before Conference or PeerHeld is
                      // checked. The result is AllBusy with CanHold and a Start/Hold/Create
                      // CrAction.
                      if (state.MediaActive)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.AllBusy, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.CanHold},
                                                      new crm.CrAction(crm.Cr.Start, crm.CrEvent.Hold, crm.CrUcid.Create),
                                                      new c9m.RingAction[] {},
                                                      3, 42, c9m.ClickHandlerMode.Standard);
                      }
                      // With media inactive, a conference yields Invalid whatever the peer flags
                      // say.
                      if (state.Conference)
                      {
                          break;
                      }
                      // A peer that is not held gives UBusy (3, 41). A held peer needs
                      // PeerAvailable to give AllHeld (3, 40), otherwise the result is Invalid.
                      if (!state.PeerHeld)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.UBusy, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 41, c9m.ClickHandlerMode.Standard);
                      }
                      if (state.PeerAvailable)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.AllHeld, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 40, c9m.ClickHandlerMode.Standard);
                      }
                      break;
                  }
                  // Partial connection needs all four conditions at once: peer held, no
                  // conference, peer available and media inactive. Any one failing yields Invalid.
                  if (!state.PeerHeld || state.Conference || !state.PeerAvailable || state.MediaActive)
                  {
                      break;
                  }
                  // A dropped line gives Offline with HsStop and a UCID clear.
                  if (!state.LineConnected)
                  {
                      return new c9m.CdtStateChange(c9m.CdtState.Offline, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.Clear),
                                                      new c9m.RingAction[] {},
                                                      0, 47, c9m.ClickHandlerMode.Disabled);
                  }
                  // The user is connected, so the agent is absent. The peer's connection picks
                  // AllHeld (Standard) or PeerInitiated with HsStop.
                  if (state.UserConnected)
                  {
                      if (state.PeerConnected)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.AllHeld, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 43, c9m.ClickHandlerMode.Standard);
                      }
                      return new c9m.CdtStateChange(c9m.CdtState.PeerInitiated, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 44, c9m.ClickHandlerMode.Disabled);
                  }
                  // A connected agent with no user yields Invalid.
                  if (state.AgentConnected)
                  {
                      break;
                  }
                  // With neither user nor agent, a connected peer gives AllHeld (0, 45, Disabled),
                  // otherwise the result is PeerInitiated (0, 46).
                  if (state.PeerConnected)
                  {
                      return new c9m.CdtStateChange(c9m.CdtState.AllHeld, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 45, c9m.ClickHandlerMode.Disabled);
                  }
                  return new c9m.CdtStateChange(c9m.CdtState.PeerInitiated, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 46, c9m.ClickHandlerMode.Disabled);
                }

            case 8:
                {
                  // Tag 8 rejects Transfer and requires active media, so every tag-8 result has
                  // MediaActive true.
                  if (state.Transfer || !state.MediaActive)
                  {
                      break;
                  }
                  if (state.PeerHeld)
                  {
                      // A held peer has one accepted combination: fully connected, no conference,
                      // available and locally held, which gives AllHold (3, 52). Anything else
                      // yields Invalid.
                      if (state.UserConnected && state.LineConnected && state.AgentConnected && !state.Conference && state.PeerAvailable && state.LocalHold)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.AllHold, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 52, c9m.ClickHandlerMode.Standard);
                      }
                      break;
                  }
                  if (state.UserConnected && state.LineConnected && state.AgentConnected)
                  {
                      // Fully connected with the peer not held and no local hold gives AllBusy
                      // with CanHold and Start/Hold. Conference is not read on this path.
                      if (!state.LocalHold)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.AllBusy, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.CanHold},
                                                      new crm.CrAction(crm.Cr.Start, crm.CrEvent.Hold, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 50, c9m.ClickHandlerMode.Standard);
                      }
                      // With a local hold, an available peer gives IHold whatever Conference says.
                      // An unavailable peer gives AllHold only outside a conference, otherwise the
                      // result is Invalid.
                      if (state.PeerAvailable)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.IHold, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 49, c9m.ClickHandlerMode.Standard);
                      }
                      if (!state.Conference)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.AllHold, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 51, c9m.ClickHandlerMode.Standard);
                      }
                      break;
                  }
                  // Partial connection needs a local hold. Conference and PeerAvailable are not
                  // consulted on this path.
                  if (!state.LocalHold)
                  {
                      break;
                  }
                  // A dropped line gives Offline with AutoDrop and HsStop and clears the UCID.
                  if (!state.LineConnected)
                  {
                      return new c9m.CdtStateChange(c9m.CdtState.Offline, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.AutoDrop, c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.Clear),
                                                      new c9m.RingAction[] {},
                                                      0, 57, c9m.ClickHandlerMode.Disabled);
                  }
                  // The user is connected and the agent absent. A connected peer gives IHold (0,
                  // 53, Standard), otherwise the result is Initiated with AutoDrop and HsStop.
                  if (state.UserConnected)
                  {
                      if (state.PeerConnected)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.IHold, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 53, c9m.ClickHandlerMode.Standard);
                      }
                      return new c9m.CdtStateChange(c9m.CdtState.Initiated, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.AutoDrop, c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 54, c9m.ClickHandlerMode.Disabled);
                  }
                  // A connected agent with no user yields Invalid.
                  if (state.AgentConnected)
                  {
                      break;
                  }
                  // With neither user nor agent, a connected peer gives IHold with AutoDrop and
                  // Disabled clicks, otherwise the result is Initiated (0, 56).
                  if (state.PeerConnected)
                  {
                      return new c9m.CdtStateChange(c9m.CdtState.IHold, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.AutoDrop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 55, c9m.ClickHandlerMode.Disabled);
                  }
                  return new c9m.CdtStateChange(c9m.CdtState.Initiated, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.AutoDrop, c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 56, c9m.ClickHandlerMode.Disabled);
                }

            case 3:
                {
                  // Tag 3 has the same entry guard as tag 8: no transfer, and active media on
                  // every result.
                  if (state.Transfer || !state.MediaActive)
                  {
                      break;
                  }
                  if (state.UserConnected && state.LineConnected && state.AgentConnected)
                  {
                      // Unlike tag 8, a fully connected conference yields Invalid at once, before
                      // LocalHold or PeerHeld is read.
                      if (state.Conference)
                      {
                          break;
                      }
                      // With no local hold the result is AllBusy with CanHold and a Start/Hold
                      // CrAction that leaves the UCID alone.
                      if (!state.LocalHold)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.AllBusy, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.CanHold},
                                                      new crm.CrAction(crm.Cr.Start, crm.CrEvent.Hold, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 61, c9m.ClickHandlerMode.Standard);
                      }
                      // With a local hold, a held peer needs PeerAvailable for AllHold (3, 59),
                      // otherwise the result is Invalid.
                      if (state.PeerHeld)
                      {
                          if (state.PeerAvailable)
                          {
                              return new c9m.CdtStateChange(c9m.CdtState.AllHold, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 59, c9m.ClickHandlerMode.Standard);
                          }
                          break;
                      }
                      // A local hold with the peer not held gives IHold (3, 62) when the peer is
                      // available, or AllHold (3, 60) when not.
                      if (state.PeerAvailable)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.IHold, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 62, c9m.ClickHandlerMode.Standard);
                      }
                      return new c9m.CdtStateChange(c9m.CdtState.AllHold, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      3, 60, c9m.ClickHandlerMode.Standard);
                  }
                  // Partial connection needs a local hold. PeerHeld and Conference are ignored
                  // here, and results use AllHold where tag 8 used IHold.
                  if (!state.LocalHold)
                  {
                      break;
                  }
                  // A dropped line gives Offline with AutoDrop, HsStop and a UCID clear.
                  if (!state.LineConnected)
                  {
                      return new c9m.CdtStateChange(c9m.CdtState.Offline, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.AutoDrop, c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.Clear),
                                                      new c9m.RingAction[] {},
                                                      0, 67, c9m.ClickHandlerMode.Disabled);
                  }
                  // The user is connected and the agent absent. A connected peer gives AllHold (0,
                  // 63, Standard), otherwise the result is Initiated with AutoDrop and HsStop.
                  if (state.UserConnected)
                  {
                      if (state.PeerConnected)
                      {
                          return new c9m.CdtStateChange(c9m.CdtState.AllHold, new c9m.CdtTransitionAction[] { },
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 63, c9m.ClickHandlerMode.Standard);
                      }
                      return new c9m.CdtStateChange(c9m.CdtState.Initiated, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.AutoDrop, c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 64, c9m.ClickHandlerMode.Disabled);
                  }
                  // A connected agent with no user yields Invalid.
                  if (state.AgentConnected)
                  {
                      break;
                  }
                  // With neither user nor agent, a connected peer gives AllHold with AutoDrop and
                  // Disabled clicks, otherwise the result is Initiated (0, 66).
                  if (state.PeerConnected)
                  {
                      return new c9m.CdtStateChange(c9m.CdtState.AllHold, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.AutoDrop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 65, c9m.ClickHandlerMode.Disabled);
                  }
                  return new c9m.CdtStateChange(c9m.CdtState.Initiated, new c9m.CdtTransitionAction[] { c9m.CdtTransitionAction.AutoDrop, c9m.CdtTransitionAction.HsStop},
                                                      new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                                      new c9m.RingAction[] {},
                                                      0, 66, c9m.ClickHandlerMode.Disabled);
                }
            }

            // Shared result for every break above and for any tag with no case. It has empty
            // action arrays, an all-None CrAction, 0 and 0 as its integers and clicks disabled.
            // Callers therefore see an Invalid state rather than a null.
            return new c9m.CdtStateChange(c9m.CdtState.Invalid,
                                            new c9m.CdtTransitionAction[] {},
                                            new crm.CrAction(crm.Cr.None, crm.CrEvent.None, crm.CrUcid.None),
                                            new c9m.RingAction[] {},
                                            0, 0, c9m.ClickHandlerMode.Disabled);
        }

    }

}
