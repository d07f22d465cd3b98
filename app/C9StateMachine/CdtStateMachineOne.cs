/*
 * Works out the next call state from the current CdtState and a snapshot of boolean flags in
 * CdtStatePreconditions. The result is a CdtStateChange carrying the new state, the transition
 * actions to run, a CrAction, a ring-action array, two integers and a ClickHandlerMode. GetState
 * is static and keeps no fields, so the same input always gives the same result and calls may come
 * in any order. Four current states have rules; every other state, and every flag combination that
 * hits a `break`, falls out of the switch to the Invalid result at the end. Inside each case the
 * first matching `return` wins, so the order of the tests carries meaning.
 */
using System;

namespace C9StateMachine
{
    [Serializable]
    public class CdtStateMachineOne
    {
        /// <summary>
        /// Takes the branch for the current state, then walks a fixed decision tree over the flags.
        /// The tree first tests accepting_consult, in_conference, device_online and call_present
        /// together; if any of them is false it takes a second path with its own guard. The fifth
        /// constructor argument is 1 only on returns reached with those four flags and logged_on
        /// all true, and 0 everywhere else. The sixth argument differs on every return and is 0
        /// only on the Invalid fallback. Every return builds a new empty ring array, and a new
        /// transition array that is sometimes empty.
        /// </summary>
        public static CdtStateChange GetState(CdtStatePreconditions state)
        {
            CdtState _newState;
            RingAction[] _ring;
            ClickHandlerMode _newMode;
            // Only the Tags of the current state are read here. Any tag without a case label skips
            // every branch and gets the Invalid result below.
            switch (state.cs_state.Tag)
            {
                case CdtState.Tags.IConferenceHold: // Ringing
                    {
                        // This is the main path: all four flags are true. The else path after this
                        // block runs only when at least one of them is false.
                        if (state.accepting_consult && state.in_conference && state.device_online && state.call_present)
                        {
                            // If transfer_active is set, the state stays IConferenceHold only
                            // while the conference is valid, no hold-conference is pending and the
                            // user is logged on. Any other combination breaks out to Invalid.
                            if (state.transfer_active)
                            {
                                if (state.conference_invalid || state.holdconf_pending || !state.logged_on) { break; }
                                _newState = CdtState.IConferenceHold;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Standard;
                                return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 1, 2, _newMode);
                            }
                            // From this point transfer_active is false. The checks run in a set
                            // order: conference_invalid leads to Invalid, a pending
                            // hold-conference leads to IHold, and logged_on is tested last.
                            if (state.conference_invalid) { break; }
                            if (state.holdconf_pending)
                            {
                                if (!state.logged_on) { break; }
                                _newState = CdtState.IHold;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Standard;
                                return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 1, 3, _newMode);
                            }
                            // When the user is not logged on, the new state depends only on
                            // is_conference, peer_ringing and peer_active. Each of these returns
                            // uses the Disabled mode, except Idle.
                            if (!state.logged_on)
                            {
                                // In a conference, a peer that is not active leads to Invalid. For
                                // example, is_conference = true, peer_active = true and
                                // peer_ringing = false gives PeerInitiated with HsStop and
                                // integers 0, 12.
                                if (state.is_conference)
                                {
                                    if (!state.peer_active) { break; }
                                    if (state.peer_ringing)
                                    {
                                        _newState = CdtState.AllHeld;
                                        _ring = new RingAction[0] { };
                                        _newMode = ClickHandlerMode.Disabled;
                                        return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 8, _newMode);
                                    }
                                    _newState = CdtState.PeerInitiated;
                                    _ring = new RingAction[0] { };
                                    _newMode = ClickHandlerMode.Disabled;
                                    return new CdtStateChange(_newState, new CdtTransitionAction[1] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 12, _newMode);
                                }
                                // Outside a conference, a ringing peer gives UBusy when the peer
                                // is active and URing when it is not. No transition actions are
                                // passed in either case.
                                if (state.peer_ringing)
                                {
                                    if (state.peer_active)
                                    {
                                        _newState = CdtState.UBusy;
                                        _ring = new RingAction[0] { };
                                        _newMode = ClickHandlerMode.Disabled;
                                        return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 7, _newMode);
                                    }
                                    _newState = CdtState.URing;
                                    _ring = new RingAction[0] { };
                                    _newMode = ClickHandlerMode.Disabled;
                                    return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 6, _newMode);
                                }
                                if (state.peer_active)
                                {
                                    _newState = CdtState.PeerInitiated;
                                    _ring = new RingAction[0] { };
                                    _newMode = ClickHandlerMode.Disabled;
                                    return new CdtStateChange(_newState, new CdtTransitionAction[1] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 11, _newMode);
                                }
                                // No conference, no ringing and no active peer: the state goes to
                                // Idle with HsStop. The mode stays Standard here, unlike the other
                                // returns taken when not logged on.
                                _newState = CdtState.Idle;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Standard;
                                return new CdtStateChange(_newState, new CdtTransitionAction[1] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 10, _newMode);
                            }
                            // Logged on, with no transfer, no invalid conference and no pending
                            // hold: the state becomes AllBusy. It passes CanHold and CanConfHold
                            // and starts a CrAction with the Conf event.
                            _newState = CdtState.AllBusy;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Standard;
                            return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold }, new CrAction(Cr.Start, CrEvent.Conf, CrUcid.None), _ring, 1, 4, _newMode);
                        }
                        // This is the fallback path, so at least one of the four main flags is
                        // false. For this state it goes on only when transfer_active is set, the
                        // conference is valid, no hold-conference is pending and the user is
                        // logged on. Otherwise it breaks out to Invalid.
                        if (!state.transfer_active || state.conference_invalid || state.holdconf_pending || !state.logged_on) { break; }
                        // Going offline is tested before any other flag, so an offline device
                        // always ends in Offline with AutoDrop, HsStop and a cleared UCID,
                        // whatever the consult or conference flags say.
                        if (!state.device_online)
                        {
                            _newState = CdtState.Offline;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), _ring, 0, 22, _newMode);
                        }
                        // device_online is known to be true here and the combined test above
                        // failed. So if accepting_consult and in_conference are both true,
                        // call_present must be false on this branch.
                        if (state.accepting_consult && state.in_conference)
                        {
                            if (state.peer_ringing)
                            {
                                _newState = CdtState.IConferenceHold;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Standard;
                                return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 14, _newMode);
                            }
                            _newState = CdtState.Initiated;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 15, _newMode);
                        }
                        // On this branch accepting_consult is true and in_conference is false. A
                        // ringing peer or a missing call breaks out to Invalid.
                        if (state.accepting_consult)
                        {
                            // Only a present call with a peer that is not ringing goes on to
                            // Initiated. This is the one Initiated return in this case that also
                            // clears the UCID.
                            if (state.peer_ringing || !state.call_present) { break; }
                            _newState = CdtState.Initiated;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), _ring, 0, 20, _newMode);
                        }
                        // On this branch accepting_consult is false. The code goes on only when
                        // the user is in a conference and no call is present; any other
                        // combination breaks out to Invalid.
                        if (!state.in_conference || state.call_present) { break; }
                        // A ringing peer keeps the current state, now with the Disabled mode and
                        // AutoDrop. Without ringing, the state becomes Initiated with AutoDrop and
                        // HsStop.
                        if (state.peer_ringing)
                        {
                            _newState = CdtState.IConferenceHold;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            return new CdtStateChange(_newState, new CdtTransitionAction[1] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 17, _newMode);
                        }
                        _newState = CdtState.Initiated;
                        _ring = new RingAction[0] { };
                        _newMode = ClickHandlerMode.Disabled;
                        return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 18, _newMode);
                    }
                case CdtState.Tags.ITransferHold: // Dialing
                    {
                        // A conference flag rules out this state altogether: is_conference = true
                        // always gives Invalid, so later branches in this case never test it.
                        if (state.is_conference) { break; }
                        if (state.accepting_consult && state.in_conference && state.device_online && state.call_present)
                        {
                            // This mirrors the IConferenceHold case but with transfer_active
                            // reversed. Here a set transfer_active breaks out to Invalid, because
                            // this state needs the flag cleared.
                            if (state.transfer_active) { break; }
                            // An invalid conference keeps the state as ITransferHold, but only
                            // while the peer is not active, no hold is pending and the user is
                            // logged on.
                            if (state.conference_invalid)
                            {
                                if (state.peer_active || state.holdconf_pending || !state.logged_on) { break; }
                                _newState = CdtState.ITransferHold;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Standard;
                                return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 1, 24, _newMode);
                            }
                            // A valid conference with an active peer leads to Invalid. So the
                            // returns below always see peer_active = false, and none of them lead
                            // to UBusy or PeerInitiated.
                            if (state.peer_active) { break; }
                            if (state.holdconf_pending)
                            {
                                if (!state.logged_on) { break; }
                                _newState = CdtState.IHold;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Standard;
                                return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 1, 25, _newMode);
                            }
                            // Logged on with no pending hold: the state becomes AllBusy and starts
                            // a Conf CrAction, just as from IConferenceHold, with integers 1, 26.
                            if (state.logged_on)
                            {
                                _newState = CdtState.AllBusy;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Standard;
                                return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold }, new CrAction(Cr.Start, CrEvent.Conf, CrUcid.None), _ring, 1, 26, _newMode);
                            }
                            // Not logged on and the peer is not active: a ringing peer gives
                            // URing, and anything else gives Idle with HsStop.
                            if (state.peer_ringing)
                            {
                                _newState = CdtState.URing;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Disabled;
                                return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 28, _newMode);
                            }
                            _newState = CdtState.Idle;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Standard;
                            return new CdtStateChange(_newState, new CdtTransitionAction[1] { CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 29, _newMode);
                        }
                        // The fallback guard for this state needs all of these: transfer_active
                        // cleared, conference_invalid set, no active peer, no pending hold and
                        // logged on. If any of them fails, the result is Invalid.
                        if (state.transfer_active || !state.conference_invalid || state.peer_active || state.holdconf_pending || !state.logged_on) { break; }
                        if (!state.device_online)
                        {
                            _newState = CdtState.Offline;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), _ring, 0, 39, _newMode);
                        }
                        // call_present is false on this branch, for the same reason as in the
                        // IConferenceHold case. A ringing peer keeps ITransferHold; otherwise the
                        // state becomes Initiated with AutoDrop and HsStop.
                        if (state.accepting_consult && state.in_conference)
                        {
                            if (state.peer_ringing)
                            {
                                _newState = CdtState.ITransferHold;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Standard;
                                return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 31, _newMode);
                            }
                            _newState = CdtState.Initiated;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 32, _newMode);
                        }
                        // Accepting a consult outside a conference leads to Initiated with a
                        // cleared UCID, but only when a call is present and the peer is not
                        // ringing.
                        if (state.accepting_consult)
                        {
                            if (state.peer_ringing || !state.call_present) { break; }
                            _newState = CdtState.Initiated;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), _ring, 0, 37, _newMode);
                        }
                        // Not accepting a consult: the code needs in_conference with no call
                        // present. The result is ITransferHold with AutoDrop if the peer is
                        // ringing, or Initiated if not.
                        if (!state.in_conference || state.call_present) { break; }
                        if (state.peer_ringing)
                        {
                            _newState = CdtState.ITransferHold;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            return new CdtStateChange(_newState, new CdtTransitionAction[1] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 34, _newMode);
                        }
                        _newState = CdtState.Initiated;
                        _ring = new RingAction[0] { };
                        _newMode = ClickHandlerMode.Disabled;
                        return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 35, _newMode);
                    }
                case CdtState.Tags.AllBusy: // Established
                    {
                        // The tree has the same shape as in the IConferenceHold case, but every
                        // return here also reports a CrAction. Stop is reported on leaving toward
                        // a hold or a release, and an Event with Barge when the state stays
                        // AllBusy.
                        if (state.accepting_consult && state.in_conference && state.device_online && state.call_present)
                        {
                            if (state.transfer_active)
                            {
                                if (state.conference_invalid || state.holdconf_pending || !state.logged_on) { break; }
                                _newState = CdtState.IConferenceHold;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Standard;
                                // Going to IConferenceHold stops the CrAction with the ConfHold
                                // event. Going to IHold below stops it with the Hold event.
                                return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.Stop, CrEvent.ConfHold, CrUcid.None), _ring, 1, 42, _newMode);
                            }
                            if (state.conference_invalid) { break; }
                            if (state.holdconf_pending)
                            {
                                if (!state.logged_on) { break; }
                                _newState = CdtState.IHold;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Standard;
                                return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.Stop, CrEvent.Hold, CrUcid.None), _ring, 1, 43, _newMode);
                            }
                            // Example: with the four flags and logged_on true, and
                            // transfer_active, conference_invalid and holdconf_pending all false,
                            // the state stays AllBusy. It reports a Barge event, passes integers
                            // 1, 41, and CanHold and CanConfHold are passed again.
                            if (state.logged_on)
                            {
                                _newState = CdtState.AllBusy;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Standard;
                                return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold }, new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), _ring, 1, 41, _newMode);
                            }
                            // When the user is not logged on, every return below stops the
                            // CrAction with UserRelease and clears the UCID. The new state follows
                            // the same peer and conference rules as in the IConferenceHold case.
                            if (state.is_conference)
                            {
                                if (!state.peer_active) { break; }
                                if (state.peer_ringing)
                                {
                                    _newState = CdtState.AllHeld;
                                    _ring = new RingAction[0] { };
                                    _newMode = ClickHandlerMode.Disabled;
                                    return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), _ring, 0, 53, _newMode);
                                }
                                _newState = CdtState.PeerInitiated;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Disabled;
                                return new CdtStateChange(_newState, new CdtTransitionAction[1] { CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), _ring, 0, 54, _newMode);
                            }
                            if (state.peer_ringing)
                            {
                                if (state.peer_active)
                                {
                                    _newState = CdtState.UBusy;
                                    _ring = new RingAction[0] { };
                                    _newMode = ClickHandlerMode.Disabled;
                                    return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), _ring, 0, 55, _newMode);
                                }
                                _newState = CdtState.URing;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Disabled;
                                return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), _ring, 0, 57, _newMode);
                            }
                            if (state.peer_active)
                            {
                                _newState = CdtState.PeerInitiated;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Disabled;
                                return new CdtStateChange(_newState, new CdtTransitionAction[1] { CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), _ring, 0, 56, _newMode);
                            }
                            // Unlike the Idle return in the IConferenceHold case, this one sets
                            // the Disabled mode.
                            _newState = CdtState.Idle;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            return new CdtStateChange(_newState, new CdtTransitionAction[1] { CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.UserRelease, CrUcid.Clear), _ring, 0, 58, _newMode);
                        }
                        // The fallback guard needs transfer_active cleared, which is the reverse
                        // of the IConferenceHold case. It also needs a valid conference, no
                        // pending hold, and the user logged on.
                        if (state.transfer_active || state.conference_invalid || state.holdconf_pending || !state.logged_on) { break; }
                        if (!state.device_online)
                        {
                            _newState = CdtState.Offline;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            // Offline from this state stops the CrAction with AutoRelease and
                            // clears the UCID, on top of AutoDrop and HsStop.
                            return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear), _ring, 0, 60, _newMode);
                        }
                        // call_present is false here. A ringing peer keeps AllBusy and adds
                        // CanXferHold as a third action; this is the only return in the method
                        // that passes it.
                        if (state.accepting_consult && state.in_conference)
                        {
                            if (state.peer_ringing)
                            {
                                _newState = CdtState.AllBusy;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Standard;
                                return new CdtStateChange(_newState, new CdtTransitionAction[3] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold, CdtTransitionAction.CanXferHold }, new CrAction(Cr.Event, CrEvent.Barge, CrUcid.None), _ring, 0, 45, _newMode);
                            }
                            _newState = CdtState.Initiated;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear), _ring, 0, 46, _newMode);
                        }
                        // On the consult-only branch, a present call with a peer that is not
                        // ringing leads to Initiated through an AutoRelease stop. Any other
                        // combination leads to Invalid.
                        if (state.accepting_consult)
                        {
                            if (state.peer_ringing || !state.call_present) { break; }
                            _newState = CdtState.Initiated;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear), _ring, 0, 48, _newMode);
                        }
                        // This branch needs in_conference with no call present. A ringing peer
                        // keeps AllBusy with only AutoDrop and the Disabled mode; otherwise the
                        // state becomes Initiated.
                        if (!state.in_conference || state.call_present) { break; }
                        if (state.peer_ringing)
                        {
                            _newState = CdtState.AllBusy;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            return new CdtStateChange(_newState, new CdtTransitionAction[1] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear), _ring, 0, 50, _newMode);
                        }
                        _newState = CdtState.Initiated;
                        _ring = new RingAction[0] { };
                        _newMode = ClickHandlerMode.Disabled;
                        return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.Stop, CrEvent.AutoRelease, CrUcid.Clear), _ring, 0, 51, _newMode);
                    }
                case CdtState.Tags.IHold: // Held
                    {
                        // Unlike the other cases, this main path never looks at the peer or
                        // conference flags. It only needs transfer_active and conference_invalid
                        // cleared and the user logged on.
                        if (state.accepting_consult && state.in_conference && state.device_online && state.call_present)
                        {
                            if (state.transfer_active || state.conference_invalid || !state.logged_on) { break; }
                            // A hold-conference that is still pending keeps the state as IHold.
                            // Once it is cleared, the state goes to AllBusy and starts a CrAction
                            // with the Hold event.
                            if (state.holdconf_pending)
                            {
                                _newState = CdtState.IHold;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Standard;
                                return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 1, 62, _newMode);
                            }
                            _newState = CdtState.AllBusy;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Standard;
                            return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.CanHold, CdtTransitionAction.CanConfHold }, new CrAction(Cr.Start, CrEvent.Hold, CrUcid.None), _ring, 1, 63, _newMode);
                        }
                        // The fallback guard here needs holdconf_pending set, which the other
                        // three cases rule out. It also needs transfer_active and
                        // conference_invalid cleared and the user logged on.
                        if (state.transfer_active || state.conference_invalid || !state.holdconf_pending || !state.logged_on) { break; }
                        if (!state.device_online)
                        {
                            _newState = CdtState.Offline;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), _ring, 0, 84, _newMode);
                        }
                        // call_present is false on this branch. Every return below uses the
                        // Standard mode, while the matching returns further down use Disabled.
                        if (state.accepting_consult && state.in_conference)
                        {
                            // In a conference, a peer that is not active leads to Invalid. A
                            // ringing peer gives AllHold; otherwise the state becomes Initiated
                            // with AutoDrop and HsStop.
                            if (state.is_conference)
                            {
                                if (!state.peer_active) { break; }
                                if (state.peer_ringing)
                                {
                                    _newState = CdtState.AllHold;
                                    _ring = new RingAction[0] { };
                                    _newMode = ClickHandlerMode.Standard;
                                    return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 71, _newMode);
                                }
                                _newState = CdtState.Initiated;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Standard;
                                return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 72, _newMode);
                            }
                            // Outside a conference with a ringing peer, an active peer keeps IHold
                            // and an inactive one gives AllHold.
                            if (state.peer_ringing)
                            {
                                if (state.peer_active)
                                {
                                    _newState = CdtState.IHold;
                                    _ring = new RingAction[0] { };
                                    _newMode = ClickHandlerMode.Standard;
                                    return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 68, _newMode);
                                }
                                _newState = CdtState.AllHold;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Standard;
                                return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 65, _newMode);
                            }
                            // Both returns here give Initiated with the same actions and mode;
                            // only the sixth integer differs, 69 against 66.
                            if (state.peer_active)
                            {
                                _newState = CdtState.Initiated;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Standard;
                                return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 69, _newMode);
                            }
                            _newState = CdtState.Initiated;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Standard;
                            return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 66, _newMode);
                        }
                        // in_conference is false here, and accepting_consult and call_present are
                        // not tested. Only a ringing peer leads to Invalid; anything else gives
                        // Initiated with a cleared UCID.
                        if (!state.in_conference)
                        {
                            if (state.peer_ringing) { break; }
                            _newState = CdtState.Initiated;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.Clear), _ring, 0, 83, _newMode);
                        }
                        // On this branch in_conference is true and accepting_consult is false. A
                        // present call leads to Invalid.
                        if (state.call_present) { break; }
                        // This repeats the conference and peer tree from the accepting branch
                        // above. The difference is that each return here uses the Disabled mode,
                        // and the held states pass AutoDrop instead of no actions.
                        if (state.is_conference)
                        {
                            if (!state.peer_active) { break; }
                            if (state.peer_ringing)
                            {
                                _newState = CdtState.AllHold;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Disabled;
                                return new CdtStateChange(_newState, new CdtTransitionAction[1] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 80, _newMode);
                            }
                            _newState = CdtState.Initiated;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 81, _newMode);
                        }
                        // A ringing peer keeps IHold when the peer is active and gives AllHold
                        // when it is not. Both pass only AutoDrop.
                        if (state.peer_ringing)
                        {
                            if (state.peer_active)
                            {
                                _newState = CdtState.IHold;
                                _ring = new RingAction[0] { };
                                _newMode = ClickHandlerMode.Disabled;
                                return new CdtStateChange(_newState, new CdtTransitionAction[1] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 77, _newMode);
                            }
                            _newState = CdtState.AllHold;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            return new CdtStateChange(_newState, new CdtTransitionAction[1] { CdtTransitionAction.AutoDrop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 74, _newMode);
                        }
                        // With no ringing peer, both the active and the inactive cases give
                        // Initiated with AutoDrop and HsStop. They differ only in the sixth
                        // integer, 78 against 75.
                        if (state.peer_active)
                        {
                            _newState = CdtState.Initiated;
                            _ring = new RingAction[0] { };
                            _newMode = ClickHandlerMode.Disabled;
                            return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 78, _newMode);
                        }
                        _newState = CdtState.Initiated;
                        _ring = new RingAction[0] { };
                        _newMode = ClickHandlerMode.Disabled;
                        return new CdtStateChange(_newState, new CdtTransitionAction[2] { CdtTransitionAction.AutoDrop, CdtTransitionAction.HsStop }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 75, _newMode);
                    }
            }
            // Every `break` above ends here, as does any current state without a case. The result
            // is Invalid with no actions, an all-None CrAction, Disabled mode and both integers 0.
            _newState = CdtState.Invalid;
            _ring = new RingAction[0] { };
            _newMode = ClickHandlerMode.Disabled;
            return new CdtStateChange(_newState, new CdtTransitionAction[0] { }, new CrAction(Cr.None, CrEvent.None, CrUcid.None), _ring, 0, 0, _newMode);
        }
    }

}
