/*
 * Maps a snapshot of intercom flags plus the prior state to the next IntercomState, a
 * click-handler mode, an auto-drop flag and a numeric row id, bundled in a StateChange. GetState
 * reads its seven inputs once and walks a fixed decision tree: ChannelFlag splits first, then
 * OthersFlag or TalkingFlag, and the first matching leaf returns. The order of the checks
 * therefore decides overlapping cases. Neither method keeps state, so calls need no ordering.
 */
using System;
using Microsoft.FSharp.Core;

namespace C9StateMachine
{
    [Serializable]
    public class IntercomStateMachine
    {
        /// <summary>
        /// Uses the F# generic equality comparer, so the two states are compared structurally
        /// through IntercomState's own equality rather than by reference.
        /// </summary>
        public static bool AreEqual(IntercomState currentState, IntercomState previousState) => currentState.Equals(previousState, LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Each leaf returns a literal row id. Two leaves both return 29: other party talking
        /// without their channel flag, once with local talking and once without. RowId alone
        /// therefore does not always identify one branch.
        /// </summary>
        public static StateChange GetState(StatePreconditions state)
        {
            IntercomState previous = state.StateBeforeChange;
            bool talking = state.TalkingFlag;
            bool channel = state.ChannelFlag;
            bool peer = state.PeerFlag;
            bool others = state.OthersFlag;
            bool othersChannel = state.OthersChannelFlag;
            bool othersTalking = state.OthersTalkingFlag;

            if (channel)
            {
                // With the channel flag set but no others, the result is Offline and Disabled.
                // Auto-drop is false only when talking while the previous state was UBusy (row 2),
                // otherwise true (row 3).
                if (!others)
                {
                    if (talking && previous.IsUBusy)
                    {
                        return new StateChange(IntercomState.Offline, ClickHandlerMode.Disabled, false, 2);
                    }
                    return new StateChange(IntercomState.Offline, ClickHandlerMode.Disabled, true, 3);
                }
                if (talking)
                {
                    if (othersChannel)
                    {
                        if (othersTalking)
                        {
                            return new StateChange(IntercomState.AllBusy, ClickHandlerMode.Standard, false, 27);
                        }
                        return new StateChange(IntercomState.IBusy, ClickHandlerMode.Standard, false, 23);
                    }
                    if (othersTalking)
                    {
                        return new StateChange(IntercomState.Invalid, ClickHandlerMode.Disabled, true, 29);
                    }
                    // The first match wins. The first three tests need PeerFlag, while the IRing
                    // and UBusy tests ignore it. Example: previous Idle with PeerFlag true gives
                    // Inherit, false, 12; with PeerFlag false every test fails and the fallback
                    // gives Inherit, false, 14.
                    if (previous.IsOffline && peer)
                    {
                        return new StateChange(IntercomState.IRing, ClickHandlerMode.Disabled, true, 11);
                    }
                    if (previous.IsIdle && peer)
                    {
                        return new StateChange(IntercomState.IRing, ClickHandlerMode.Inherit, false, 12);
                    }
                    if (previous.IsAllBusy && peer)
                    {
                        return new StateChange(IntercomState.IRing, ClickHandlerMode.Disabled, true, 13);
                    }
                    if (previous.IsIRing)
                    {
                        return new StateChange(IntercomState.IRing, ClickHandlerMode.Standard, false, 10);
                    }
                    if (previous.IsUBusy)
                    {
                        return new StateChange(IntercomState.IRing, ClickHandlerMode.Standard, false, 9);
                    }
                    return new StateChange(IntercomState.IRing, ClickHandlerMode.Inherit, false, 14);
                }
                // Not talking with others present gives Idle with auto-drop when nobody else
                // talks. It gives UBusy only when the other talker also has the channel flag.
                if (!othersTalking)
                {
                    return new StateChange(IntercomState.Idle, ClickHandlerMode.Disabled, true, 6);
                }
                if (othersChannel)
                {
                    return new StateChange(IntercomState.UBusy, ClickHandlerMode.Standard, false, 25);
                }
                return new StateChange(IntercomState.Invalid, ClickHandlerMode.Disabled, true, 29);
            }
            else
            {
                // Without the channel flag, local talking is Invalid with auto-drop set, before
                // any other flag is read.
                if (talking)
                {
                    return new StateChange(IntercomState.Invalid, ClickHandlerMode.Disabled, true, 30);
                }
                if (!others)
                {
                    return new StateChange(IntercomState.Offline, ClickHandlerMode.Disabled, false, 4);
                }
                if (othersChannel)
                {
                    if (!othersTalking)
                    {
                        return new StateChange(IntercomState.Idle, ClickHandlerMode.Standard, false, 7);
                    }
                    // Mirrors the IRing chain with URing, but auto-drop is false in every branch.
                    // Previous Offline or Idle gives Disabled, and AllBusy gives Inherit.
                    if (previous.IsOffline && peer)
                    {
                        return new StateChange(IntercomState.URing, ClickHandlerMode.Disabled, false, 18);
                    }
                    if (previous.IsIdle && peer)
                    {
                        return new StateChange(IntercomState.URing, ClickHandlerMode.Disabled, false, 19);
                    }
                    if (previous.IsAllBusy && peer)
                    {
                        return new StateChange(IntercomState.URing, ClickHandlerMode.Inherit, false, 20);
                    }
                    if (previous.IsIRing)
                    {
                        return new StateChange(IntercomState.URing, ClickHandlerMode.Standard, false, 17);
                    }
                    if (previous.IsUBusy)
                    {
                        return new StateChange(IntercomState.URing, ClickHandlerMode.Standard, false, 16);
                    }
                    return new StateChange(IntercomState.URing, ClickHandlerMode.Inherit, false, 21);
                }
                // Others present but off the channel: Idle when silent, otherwise Invalid row 31.
                // Unlike rows 29 and 30, this leaves auto-drop false.
                if (!othersTalking)
                {
                    return new StateChange(IntercomState.Idle, ClickHandlerMode.Standard, false, 8);
                }
                return new StateChange(IntercomState.Invalid, ClickHandlerMode.Disabled, false, 31);
            }
        }
    }
}
