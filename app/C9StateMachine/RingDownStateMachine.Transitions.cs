/*
 * Computes one step of a ring-down state machine as a pure function. It takes the previous state
 * and a set of boolean flags about the far end, the peer, self, holds, conference mic and gateway
 * activity. It returns a RingDownStateChange holding the next RingDownState, an ordered array of
 * RingDownTransitionAction, and an integer. The flag combinations each previous state does not
 * accept raise a MatchFailureException built by NoMatch. Nothing is stored between calls, so the
 * caller keeps the current state and passes it back in as previousState on the next call.
 */
using Microsoft.FSharp.Core;
using System;

namespace C9StateMachine
{

	/// <summary>
	/// The class declares no fields and both members are static, so an instance carries no data of
	/// its own.
	/// </summary>
	[global::System.Serializable]
	[CompilationMapping(SourceConstructFlags.ObjectType)]
	public class RingDownStateMachine
	{
	  public static RingDownStateChange GetState(RingDownStatePreconditions state)
	  {
	    // Dispatches on the tag of previousState. Tag 4, and any tag other than 0–3 and 5–10,
	    // falls through to default and throws. In every handled tag, farendActive true with
	    // hasFarEnd false throws.
	    switch (state.previousState.Tag)
	    {
	      case 0:
	        if (state.farendActive)
	        {
	          // Within this branch, an active far end without a far end present is rejected.
	          if (!state.hasFarEnd)
	            throw NoMatch();
	          // Peer on and self off: a self hold is rejected, and a peer hold picks UHold over
	          // UBusy. With peerHold true and selfHold false the result is UHold with ArStopUser
	          // and 69.
	          if (state.peerActive && !state.selfActive)
	          {
	            if (state.selfHold)
	              throw NoMatch();
	            if (state.peerHold)
	              return new RingDownStateChange(RingDownState.UHold, new RingDownTransitionAction[] { RingDownTransitionAction.ArStopUser }, 69);
	            return new RingDownStateChange(RingDownState.UBusy, new RingDownTransitionAction[] { RingDownTransitionAction.ArStopUser }, 68);
	          }
	          // The peer-only case has returned by this point, so self off here means the peer is
	          // off too.
	          if (!state.selfActive)
	            return new RingDownStateChange(RingDownState.URing, new RingDownTransitionAction[] { RingDownTransitionAction.ArStopUser }, 70);
	          // Self is active from here, and without a self hold the result is AllBusy with only
	          // HsUpdate.
	          if (!state.selfHold)
	            return new RingDownStateChange(RingDownState.AllBusy, new RingDownTransitionAction[] { RingDownTransitionAction.HsUpdate }, 66);
	          // Self is holding: an active peer puts AutoDropButtonStore before ArStopHold. An
	          // inactive peer appends HsEnd after ArStopHold instead.
	          if (state.peerActive)
	            return new RingDownStateChange(RingDownState.IHold, new RingDownTransitionAction[] { RingDownTransitionAction.AutoDropButtonStore, RingDownTransitionAction.ArStopHold }, 65);
	          return new RingDownStateChange(RingDownState.IHold, new RingDownTransitionAction[] { RingDownTransitionAction.ArStopHold, RingDownTransitionAction.HsEnd }, 64);
	        }
	        if (!state.hasFarEnd)
	        {
	          // No far end and self off throws. Self on gives Offline whatever the peer flag
	          // holds.
	          if (!state.selfActive)
	            throw NoMatch();
	          return new RingDownStateChange(RingDownState.Offline, new RingDownTransitionAction[] { RingDownTransitionAction.AutoDropButtonStore, RingDownTransitionAction.ArStopAuto, RingDownTransitionAction.UcidClear, RingDownTransitionAction.HsEnd }, 67);
	        }
	        // Far end present but inactive: self off ends at Idle, while self on picks GRing or
	        // IRing by the peer flag.
	        if (!state.selfActive)
	          return new RingDownStateChange(RingDownState.Idle, new RingDownTransitionAction[] { RingDownTransitionAction.ArStopUser, RingDownTransitionAction.UcidClear, RingDownTransitionAction.HsEnd }, 73);
	        if (state.peerActive)
	          return new RingDownStateChange(RingDownState.GRing, new RingDownTransitionAction[] { RingDownTransitionAction.AutoDropButtonStore, RingDownTransitionAction.ArStopAuto }, 72);
	        return new RingDownStateChange(RingDownState.IRing, new RingDownTransitionAction[] { RingDownTransitionAction.AutoDropButtonStore, RingDownTransitionAction.ArStopAuto }, 71);

	      case 1:
	        // Far end inactive: presence and the peer and self flags choose among GRing, PRing,
	        // IRing, Idle and Offline.
	        if (!state.farendActive)
	        {
	          if (state.hasFarEnd)
	          {
	            if (state.peerActive)
	            {
	              if (state.selfActive)
	                return new RingDownStateChange(RingDownState.GRing, new RingDownTransitionAction[] { RingDownTransitionAction.HsUpdate }, 54);
	              return new RingDownStateChange(RingDownState.PRing, new RingDownTransitionAction[] { RingDownTransitionAction.StopRing, RingDownTransitionAction.ArStopUser, RingDownTransitionAction.HsUpdate }, 52);
	            }
	            if (state.selfActive)
	              return new RingDownStateChange(RingDownState.IRing, new RingDownTransitionAction[] { RingDownTransitionAction.ArStopPeer }, 50);
	            return new RingDownStateChange(RingDownState.Idle, new RingDownTransitionAction[] { RingDownTransitionAction.StopRing, RingDownTransitionAction.ArStopUser, RingDownTransitionAction.UcidClear, RingDownTransitionAction.HsEnd }, 51);
	          }
	          // Without a far end, only peer and self both active reaches Offline, whose five
	          // actions include StopRing. Every other combination throws.
	          if (!state.peerActive || !state.selfActive)
	            throw NoMatch();
	          return new RingDownStateChange(RingDownState.Offline, new RingDownTransitionAction[] { RingDownTransitionAction.AutoDropButtonStore, RingDownTransitionAction.StopRing, RingDownTransitionAction.ArStopAuto, RingDownTransitionAction.UcidClear, RingDownTransitionAction.HsEnd }, 53);
	        }
	        // From here the far end is active, and it must also be present.
	        if (!state.hasFarEnd)
	          throw NoMatch();
	        // Conference mic off with gateway-only far activity: the result is chosen like the
	        // inactive-far-end path with the same action lists. Here, though, peer off and self
	        // off throws instead of returning Idle.
	        if (!state.c9ConfMicOn && state.gatewayOnlyFarActive)
	        {
	          if (state.peerActive)
	          {
	            if (state.selfActive)
	              return new RingDownStateChange(RingDownState.GRing, new RingDownTransitionAction[] { RingDownTransitionAction.HsUpdate }, 45);
	            return new RingDownStateChange(RingDownState.PRing, new RingDownTransitionAction[] { RingDownTransitionAction.StopRing, RingDownTransitionAction.ArStopUser, RingDownTransitionAction.HsUpdate }, 47);
	          }
	          if (!state.selfActive)
	            throw NoMatch();
	          return new RingDownStateChange(RingDownState.IRing, new RingDownTransitionAction[] { RingDownTransitionAction.ArStopPeer }, 46);
	        }
	        // Outside the gateway-only case, both peer and self must be active. If
	        // gatewayOnlyFarActive is still true here, c9ConfMicOn must be on.
	        if (!state.peerActive || !state.selfActive)
	          throw NoMatch();
	        // ArPttAllBusy is inserted between StopRing and HsUpdate only when the far activity is
	        // gateway-only.
	        if (state.gatewayOnlyFarActive)
	          return new RingDownStateChange(RingDownState.AllBusy, new RingDownTransitionAction[] { RingDownTransitionAction.StopRing, RingDownTransitionAction.ArPttAllBusy, RingDownTransitionAction.HsUpdate }, 48);
	        return new RingDownStateChange(RingDownState.AllBusy, new RingDownTransitionAction[] { RingDownTransitionAction.StopRing, RingDownTransitionAction.HsUpdate }, 49);

	      case 2:
	        // An active far end requires self to be inactive. The peer flag picks UBusy, which
	        // gets UcidCreate and HsStart, or URing, which also plays PlayRung and ReceiveCall
	        // first.
	        if (state.farendActive)
	        {
	          if (!state.hasFarEnd || state.selfActive)
	            throw NoMatch();
	          if (state.peerActive)
	            return new RingDownStateChange(RingDownState.UBusy, new RingDownTransitionAction[] { RingDownTransitionAction.UcidCreate, RingDownTransitionAction.HsStart }, 14);
	          return new RingDownStateChange(RingDownState.URing, new RingDownTransitionAction[] { RingDownTransitionAction.PlayRung, RingDownTransitionAction.ReceiveCall, RingDownTransitionAction.UcidCreate, RingDownTransitionAction.HsStart }, 13);
	        }
	        // Far end present and inactive: peer and self both active throws. Peer alone gives
	        // PRing, self alone starts IRing, and neither gives Idle with an empty action array.
	        if (state.hasFarEnd)
	        {
	          if (state.peerActive)
	          {
	            if (state.selfActive)
	              throw NoMatch();
	            return new RingDownStateChange(RingDownState.PRing, new RingDownTransitionAction[] { RingDownTransitionAction.UcidCreate, RingDownTransitionAction.HsStart }, 12);
	          }
	          if (state.selfActive)
	            return new RingDownStateChange(RingDownState.IRing, new RingDownTransitionAction[] { RingDownTransitionAction.PlayRing, RingDownTransitionAction.ArStartInit, RingDownTransitionAction.UcidCreate, RingDownTransitionAction.HsStart }, 11);
	          return new RingDownStateChange(RingDownState.Idle, Array.Empty<RingDownTransitionAction>(), 10);
	        }
	        // With no far end, only peer and self both off is accepted, giving Offline with no
	        // actions.
	        if (state.peerActive || state.selfActive)
	          throw NoMatch();
	        return new RingDownStateChange(RingDownState.Offline, Array.Empty<RingDownTransitionAction>(), 15);

	      case 3:
	        // Far end active: with the peer active, selfHold is not consulted, and the self flag
	        // alone picks IHold or UBusy.
	        if (state.farendActive)
	        {
	          if (!state.hasFarEnd)
	            throw NoMatch();
	          if (state.peerActive)
	          {
	            if (state.selfActive)
	              return new RingDownStateChange(RingDownState.IHold, new RingDownTransitionAction[] { RingDownTransitionAction.AutoDropButtonStore }, 77);
	            return new RingDownStateChange(RingDownState.UBusy, new RingDownTransitionAction[] { RingDownTransitionAction.HsUpdate }, 78);
	          }
	          // Peer off requires self on. A self hold keeps IHold, while no self hold moves to
	          // AllBusy and adds ArStartHold.
	          if (!state.selfActive)
	            throw NoMatch();
	          if (state.selfHold)
	            return new RingDownStateChange(RingDownState.IHold, new RingDownTransitionAction[] { RingDownTransitionAction.HsUpdate }, 75);
	          return new RingDownStateChange(RingDownState.AllBusy, new RingDownTransitionAction[] { RingDownTransitionAction.ArStartHold, RingDownTransitionAction.HsUpdate }, 76);
	        }
	        // With the far end inactive, self must be active whether or not a far end is present.
	        // GRing, IRing and Offline all begin with AutoDropButtonStore.
	        if (!state.selfActive)
	          throw NoMatch();
	        if (state.hasFarEnd)
	        {
	          if (state.peerActive)
	            return new RingDownStateChange(RingDownState.GRing, new RingDownTransitionAction[] { RingDownTransitionAction.AutoDropButtonStore }, 80);
	          return new RingDownStateChange(RingDownState.IRing, new RingDownTransitionAction[] { RingDownTransitionAction.AutoDropButtonStore }, 81);
	        }
	        // No far end with the peer active throws; otherwise the result is Offline, which also
	        // clears with UcidClear and HsEnd.
	        if (state.peerActive)
	          throw NoMatch();
	        return new RingDownStateChange(RingDownState.Offline, new RingDownTransitionAction[] { RingDownTransitionAction.AutoDropButtonStore, RingDownTransitionAction.UcidClear, RingDownTransitionAction.HsEnd }, 79);

	      case 5:
	        // Far end inactive: the same shape as the inactive-far-end path of tag 1, with
	        // different actions on GRing and IRing.
	        if (!state.farendActive)
	        {
	          if (state.hasFarEnd)
	          {
	            if (state.peerActive)
	            {
	              if (state.selfActive)
	                return new RingDownStateChange(RingDownState.GRing, new RingDownTransitionAction[] { RingDownTransitionAction.ArConnect, RingDownTransitionAction.HsUpdate }, 32);
	              return new RingDownStateChange(RingDownState.PRing, new RingDownTransitionAction[] { RingDownTransitionAction.StopRing, RingDownTransitionAction.ArStopUser, RingDownTransitionAction.HsUpdate }, 30);
	            }
	            if (state.selfActive)
	              return new RingDownStateChange(RingDownState.IRing, new RingDownTransitionAction[] { RingDownTransitionAction.HsUpdate }, 28);
	            return new RingDownStateChange(RingDownState.Idle, new RingDownTransitionAction[] { RingDownTransitionAction.StopRing, RingDownTransitionAction.ArStopUser, RingDownTransitionAction.UcidClear, RingDownTransitionAction.HsEnd }, 33);
	          }
	          // Without a far end, Offline needs the peer off and self on, the reverse of the peer
	          // requirement in tag 1.
	          if (state.peerActive || !state.selfActive)
	            throw NoMatch();
	          return new RingDownStateChange(RingDownState.Offline, new RingDownTransitionAction[] { RingDownTransitionAction.AutoDropButtonStore, RingDownTransitionAction.StopRing, RingDownTransitionAction.ArStopAuto, RingDownTransitionAction.UcidClear, RingDownTransitionAction.HsEnd }, 31);
	        }
	        // The gateway-only, mic-off case still requires a far end. With peer and self both off
	        // it returns URing with StopRing, ArStopUser, UcidClear and HsEnd.
	        if (!state.c9ConfMicOn && state.gatewayOnlyFarActive)
	        {
	          if (!state.hasFarEnd)
	            throw NoMatch();
	          if (state.peerActive)
	          {
	            if (state.selfActive)
	              return new RingDownStateChange(RingDownState.GRing, new RingDownTransitionAction[] { RingDownTransitionAction.HsUpdate }, 25);
	            return new RingDownStateChange(RingDownState.PRing, new RingDownTransitionAction[] { RingDownTransitionAction.StopRing, RingDownTransitionAction.ArStopUser, RingDownTransitionAction.HsUpdate }, 24);
	          }
	          if (state.selfActive)
	            return new RingDownStateChange(RingDownState.IRing, new RingDownTransitionAction[] { RingDownTransitionAction.ArConnect, RingDownTransitionAction.HsUpdate }, 23);
	          return new RingDownStateChange(RingDownState.URing, new RingDownTransitionAction[] { RingDownTransitionAction.StopRing, RingDownTransitionAction.ArStopUser, RingDownTransitionAction.UcidClear, RingDownTransitionAction.HsEnd }, 27);
	        }
	        // Otherwise the result needs a far end, the peer off and self on, and it always lands
	        // in AllBusy.
	        if (!state.hasFarEnd || state.peerActive || !state.selfActive)
	          throw NoMatch();
	        // The second action is ArPttAllBusy for gateway-only far activity, and ArConnect
	        // otherwise.
	        if (state.gatewayOnlyFarActive)
	          return new RingDownStateChange(RingDownState.AllBusy, new RingDownTransitionAction[] { RingDownTransitionAction.StopRing, RingDownTransitionAction.ArPttAllBusy, RingDownTransitionAction.HsUpdate }, 26);
	        return new RingDownStateChange(RingDownState.AllBusy, new RingDownTransitionAction[] { RingDownTransitionAction.StopRing, RingDownTransitionAction.ArConnect, RingDownTransitionAction.HsUpdate }, 29);

	      case 6:
	        // This is the one inactive-far-end branch where an absent far end returns Offline at
	        // once, without looking at the peer or self flags.
	        if (!state.farendActive)
	        {
	          if (!state.hasFarEnd)
	            return new RingDownStateChange(RingDownState.Offline, Array.Empty<RingDownTransitionAction>(), 4);
	          // With a far end present and inactive, self must be off, and the peer flag picks
	          // PRing or Idle.
	          if (state.selfActive)
	            throw NoMatch();
	          if (state.peerActive)
	            return new RingDownStateChange(RingDownState.PRing, new RingDownTransitionAction[] { RingDownTransitionAction.UcidCreate, RingDownTransitionAction.HsStart }, 6);
	          return new RingDownStateChange(RingDownState.Idle, Array.Empty<RingDownTransitionAction>(), 5);
	        }
	        // An active far end requires it to be present and self to be off.
	        if (!state.hasFarEnd || state.selfActive)
	          throw NoMatch();
	        // In the gateway-only, mic-off case the hold flags are ignored, and the peer flag
	        // alone picks PRing or URing.
	        if (!state.c9ConfMicOn && state.gatewayOnlyFarActive)
	        {
	          if (state.peerActive)
	            return new RingDownStateChange(RingDownState.PRing, new RingDownTransitionAction[] { RingDownTransitionAction.UcidCreate, RingDownTransitionAction.HsStart }, 2);
	          return new RingDownStateChange(RingDownState.URing, new RingDownTransitionAction[] { RingDownTransitionAction.PlayRung, RingDownTransitionAction.UcidCreate, RingDownTransitionAction.HsStart }, 8);
	        }
	        // With the peer off, this returns the same state, actions and integer as the gateway
	        // branch's URing.
	        if (!state.peerActive)
	          return new RingDownStateChange(RingDownState.URing, new RingDownTransitionAction[] { RingDownTransitionAction.PlayRung, RingDownTransitionAction.UcidCreate, RingDownTransitionAction.HsStart }, 8);
	        // UHold applies only when the peer holds and self does not. Both holding, or neither,
	        // falls to UBusy.
	        if (state.peerHold && !state.selfHold)
	          return new RingDownStateChange(RingDownState.UHold, new RingDownTransitionAction[] { RingDownTransitionAction.UcidCreate }, 3);
	        return new RingDownStateChange(RingDownState.UBusy, new RingDownTransitionAction[] { RingDownTransitionAction.UcidCreate, RingDownTransitionAction.HsStart }, 7);

	      case 7:
	        // Far end inactive: peer and self both on goes to GRing with PlayRing, ArStartBarge
	        // and HsUpdate. Peer only goes to PRing, and neither goes to Idle.
	        if (!state.farendActive)
	        {
	          if (state.hasFarEnd)
	          {
	            if (state.peerActive)
	            {
	              if (state.selfActive)
	                return new RingDownStateChange(RingDownState.GRing, new RingDownTransitionAction[] { RingDownTransitionAction.PlayRing, RingDownTransitionAction.ArStartBarge, RingDownTransitionAction.HsUpdate }, 40);
	              return new RingDownStateChange(RingDownState.PRing, new RingDownTransitionAction[] { RingDownTransitionAction.HsUpdate }, 39);
	            }
	            if (state.selfActive)
	              throw NoMatch();
	            return new RingDownStateChange(RingDownState.Idle, new RingDownTransitionAction[] { RingDownTransitionAction.UcidClear, RingDownTransitionAction.HsEnd }, 43);
	          }
	          // With no far end, Offline requires the peer on and self off.
	          if (!state.peerActive || state.selfActive)
	            throw NoMatch();
	          return new RingDownStateChange(RingDownState.Offline, new RingDownTransitionAction[] { RingDownTransitionAction.UcidClear, RingDownTransitionAction.HsEnd }, 42);
	        }
	        if (!state.hasFarEnd)
	          throw NoMatch();
	        // In the gateway-only, mic-off case, self alone throws. Peer alone gives PRing with
	        // only HsEnd.
	        if (!state.c9ConfMicOn && state.gatewayOnlyFarActive)
	        {
	          if (state.peerActive)
	          {
	            if (state.selfActive)
	              return new RingDownStateChange(RingDownState.GRing, new RingDownTransitionAction[] { RingDownTransitionAction.PlayRing, RingDownTransitionAction.ArStartBarge, RingDownTransitionAction.HsUpdate }, 36);
	            return new RingDownStateChange(RingDownState.PRing, new RingDownTransitionAction[] { RingDownTransitionAction.HsEnd }, 35);
	          }
	          if (state.selfActive)
	            throw NoMatch();
	          return new RingDownStateChange(RingDownState.URing, new RingDownTransitionAction[] { RingDownTransitionAction.UcidClear, RingDownTransitionAction.HsEnd }, 38);
	        }
	        // Outside the gateway case, the peer must be on and self off. Both following returns
	        // give UBusy with HsUpdate and differ only in the integer.
	        if (!state.peerActive || state.selfActive)
	          throw NoMatch();
	        if (state.gatewayOnlyFarActive)
	          return new RingDownStateChange(RingDownState.UBusy, new RingDownTransitionAction[] { RingDownTransitionAction.HsUpdate }, 37);
	        return new RingDownStateChange(RingDownState.UBusy, new RingDownTransitionAction[] { RingDownTransitionAction.HsUpdate }, 41);

	      case 8:
	        // Far end active: with the peer off, self must be off too, and URing is returned with
	        // no actions.
	        if (state.farendActive)
	        {
	          if (!state.hasFarEnd)
	            throw NoMatch();
	          if (!state.peerActive)
	          {
	            if (state.selfActive)
	              throw NoMatch();
	            return new RingDownStateChange(RingDownState.URing, Array.Empty<RingDownTransitionAction>(), 61);
	          }
	          // Peer and self both active give AllBusy with ArStartBarge, whatever the hold flags
	          // are.
	          if (state.selfActive)
	            return new RingDownStateChange(RingDownState.AllBusy, new RingDownTransitionAction[] { RingDownTransitionAction.ArStartBarge, RingDownTransitionAction.HsUpdate }, 58);
	          // With self inactive, UHold needs the peer holding and self not holding. Any other
	          // hold combination gives UBusy.
	          if (state.peerHold && !state.selfHold)
	            return new RingDownStateChange(RingDownState.UHold, Array.Empty<RingDownTransitionAction>(), 56);
	          return new RingDownStateChange(RingDownState.UBusy, new RingDownTransitionAction[] { RingDownTransitionAction.HsUpdate }, 59);
	        }
	        // With the far end inactive, self must be off. Presence then picks PRing or Idle, and
	        // without a far end Offline needs the peer on.
	        if (state.selfActive)
	          throw NoMatch();
	        if (state.hasFarEnd)
	        {
	          if (state.peerActive)
	            return new RingDownStateChange(RingDownState.PRing, new RingDownTransitionAction[] { RingDownTransitionAction.HsUpdate }, 60);
	          return new RingDownStateChange(RingDownState.Idle, new RingDownTransitionAction[] { RingDownTransitionAction.UcidClear, RingDownTransitionAction.HsEnd }, 62);
	        }
	        if (!state.peerActive)
	          throw NoMatch();
	        return new RingDownStateChange(RingDownState.Offline, new RingDownTransitionAction[] { RingDownTransitionAction.AutoDropButtonStore, RingDownTransitionAction.UcidClear, RingDownTransitionAction.HsEnd }, 57);

	      case 9:
	        // This follows the same outline as tag 8, with three differences. Both active adds
	        // only ArStartHold. UHold depends on peerHold alone. UBusy carries no actions.
	        if (state.farendActive)
	        {
	          if (!state.hasFarEnd)
	            throw NoMatch();
	          if (!state.peerActive)
	          {
	            if (state.selfActive)
	              throw NoMatch();
	            return new RingDownStateChange(RingDownState.URing, Array.Empty<RingDownTransitionAction>(), 88);
	          }
	          if (state.selfActive)
	            return new RingDownStateChange(RingDownState.AllBusy, new RingDownTransitionAction[] { RingDownTransitionAction.ArStartHold }, 85);
	          if (state.peerHold)
	            return new RingDownStateChange(RingDownState.UHold, new RingDownTransitionAction[] { RingDownTransitionAction.HsUpdate }, 84);
	          return new RingDownStateChange(RingDownState.UBusy, Array.Empty<RingDownTransitionAction>(), 83);
	        }
	        // Far end inactive requires self off. Offline here clears only the UCID and leaves out
	        // HsEnd.
	        if (state.selfActive)
	          throw NoMatch();
	        if (state.hasFarEnd)
	        {
	          if (state.peerActive)
	            return new RingDownStateChange(RingDownState.PRing, new RingDownTransitionAction[] { RingDownTransitionAction.HsUpdate }, 89);
	          return new RingDownStateChange(RingDownState.Idle, new RingDownTransitionAction[] { RingDownTransitionAction.UcidClear, RingDownTransitionAction.HsEnd }, 86);
	        }
	        if (!state.peerActive)
	          throw NoMatch();
	        return new RingDownStateChange(RingDownState.Offline, new RingDownTransitionAction[] { RingDownTransitionAction.UcidClear }, 87);

	      case 10:
	        // An active far end with both peer and self on throws. StopRung leads each branch here
	        // except the URing one, which only sends HsUpdate.
	        if (state.farendActive)
	        {
	          if (!state.hasFarEnd)
	            throw NoMatch();
	          if (state.peerActive)
	          {
	            if (state.selfActive)
	              throw NoMatch();
	            return new RingDownStateChange(RingDownState.UBusy, new RingDownTransitionAction[] { RingDownTransitionAction.StopRung, RingDownTransitionAction.HsUpdate }, 20);
	          }
	          // Self alone accepts, moving to AllBusy with ArStartAccept between StopRung and
	          // HsUpdate.
	          if (state.selfActive)
	            return new RingDownStateChange(RingDownState.AllBusy, new RingDownTransitionAction[] { RingDownTransitionAction.StopRung, RingDownTransitionAction.ArStartAccept, RingDownTransitionAction.HsUpdate }, 19);
	          return new RingDownStateChange(RingDownState.URing, new RingDownTransitionAction[] { RingDownTransitionAction.HsUpdate }, 21);
	        }
	        // With the far end inactive, neither peer nor self may be active. Presence only picks
	        // Idle or Offline, and both send the same actions, ending with HsMissed rather than
	        // HsEnd.
	        if (state.peerActive || state.selfActive)
	          throw NoMatch();
	        if (state.hasFarEnd)
	          return new RingDownStateChange(RingDownState.Idle, new RingDownTransitionAction[] { RingDownTransitionAction.StopRung, RingDownTransitionAction.UcidClear, RingDownTransitionAction.HsMissed }, 18);
	        return new RingDownStateChange(RingDownState.Offline, new RingDownTransitionAction[] { RingDownTransitionAction.StopRung, RingDownTransitionAction.UcidClear, RingDownTransitionAction.HsMissed }, 17);

	      // Reached by tag 4 and by any tag value without a case above.
	      default:
	        throw NoMatch();
	    }
	  }

	  /// <summary>
	  /// Builds, but does not throw, a new MatchFailureException on each call. Every call site
	  /// writes throw NoMatch(), so each rejected combination surfaces to the caller as this
	  /// exception type with the same fixed location values.
	  /// </summary>
	  private static MatchFailureException NoMatch()
	  {
	    return new MatchFailureException(@"C:\workspace\QuabeVia\MasterBuild\Trader_Manual_Build\src\C9StateMachine\Ringdown.fs", 102, 14);
	  }
	}

}
