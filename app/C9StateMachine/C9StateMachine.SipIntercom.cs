/*
 * Maps a snapshot of intercom preconditions to the next intercom state. GetState reads the
 * previous state's tag and tests the boolean flags in a fixed order. It returns a
 * SipIntercomStateChange that bundles four things: the new IntercomState, the TransitionAction
 * list to run, a row id naming the matched rule, and the click handler mode. Flag combinations
 * that no rule covers give back the previous state with a single Invalid action, row 0 and
 * Disabled clicks. SipIntercomStateChange equates, hashes and orders results over all four fields
 * through FSharp.Core generic helpers.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Core;
using PreconditionComparison;

namespace C9StateMachine
{
    /// <summary>
    /// One GetState result, exposed through read-only properties over internal fields. Equality and
    /// hashing cover state, actions, row id and click mode together.
    /// </summary>
    [Serializable]
    public sealed class SipIntercomStateChange : System.IEquatable<SipIntercomStateChange>, IStructuralEquatable, IComparable<SipIntercomStateChange>, IComparable, IStructuralComparable
    {
        internal IntercomState CurrentState;

        /// <summary>
        /// The actions array is held by reference, and equality and hashing read its contents.
        /// Changing its elements after the instance is used as a dictionary or set key would change
        /// its hash.
        /// </summary>
        internal TransitionAction[] PendingActions;

        /// <summary>
        /// Identifies which rule in GetState matched. Matched rules use values from 2 to 34, and 0
        /// marks the unmatched fallback.
        /// </summary>
        internal int RowNumber;

        internal ClickHandlerMode ClickMode;

        /// <summary>
        /// Does no validation and stores the actions array exactly as passed, without copying it.
        /// </summary>
        public SipIntercomStateChange(IntercomState state, TransitionAction[] actions, int rowId, ClickHandlerMode clickAction)
        {
            CurrentState = state;
            PendingActions = actions;
            RowNumber = rowId;
            ClickMode = clickAction;
        }

        public IntercomState State { get { return CurrentState; } }
        
        public TransitionAction[] Actions { get { return PendingActions; } }
        
        public int RowId { get { return RowNumber; } }
        
        public ClickHandlerMode ClickAction { get { return ClickMode; } }
        
        public override string ToString()
        {
            // Formats the instance with F# structured "%+A" printing, which writes out every
            // field, including the contents of the actions array.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SipIntercomStateChange, string>>(new PrintfFormat<FSharpFunc<SipIntercomStateChange, string>, Unit, string, string, SipIntercomStateChange>("%+A")).Invoke(this);
        }
        
        /// <summary>
        /// The ordering itself comes from SipIntercomComparers.CompareSipStateChangeGeneric, called
        /// with a null comparer argument.
        /// </summary>
        public int CompareTo(SipIntercomStateChange obj)
        {
            if (this != null)
            {
                return SipIntercomComparers.CompareSipStateChangeGeneric(this, obj, null);
            }
            return obj == null ? 0 : -1;
        }
        
        /// <summary>
        /// The cast throws InvalidCastException when obj is of another type. A null obj casts to
        /// null and goes on to the typed overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((SipIntercomStateChange) obj);
        }
        
        /// <summary>
        /// The cast happens before any comparison, so an argument of the wrong type throws. The
        /// comparer gets both the raw object and its cast form, along with comp.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SipIntercomStateChange sipIntercomStateChange = (SipIntercomStateChange) obj;
            if (this != null)
            {
                return SipIntercomComparers.CompareSipStateChangeWith(comp, this, obj, sipIntercomStateChange, null);
            }
            return (SipIntercomStateChange) obj == null ? 0 : -1;
        }
        
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }
            int num = 0;
            // Folds the fields in the order ClickMode, RowNumber, PendingActions, CurrentState.
            // Each step adds the field's hash to the running value shifted left by 6 and right by
            // 2, then adds the constant. Because num starts at 0, the first step is just the
            // constant plus the ClickMode hash. Changing the field order changes every hash value.
            num = -1640531527 + (ClickMode.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (RowNumber + ((num << 6) + (num >> 2)));
            // The array hash goes through the supplied comparer, so it depends on the array's
            // elements, not on its reference.
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<TransitionAction[]>(comp, PendingActions) + ((num << 6) + (num >> 2)));
            return -1640531527 + (CurrentState.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        }
        
        public sealed override int GetHashCode()
        {
            // Uses FSharp.Core's generic equality comparer, so equal field values give equal
            // hashes under the default comparer.
            return this.GetHashCode((IEqualityComparer)LanguagePrimitives.GenericEqualityComparer);
        }
        
        public bool Equals(SipIntercomStateChange obj, IEqualityComparer comp)
        {
            // Short-circuits in the order state, actions, row id, click mode. The actions arrays
            // are compared element by element through comp, and a null argument is equal only to
            // null.
            return (this != null) ? (obj != null && (CurrentState.Equals(obj.CurrentState, comp) && (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<TransitionAction[]>(comp, PendingActions, obj.PendingActions) && (RowNumber == obj.RowNumber && ClickMode.Equals(obj.ClickMode, comp))))) : (obj == null);
        }
        
        public bool Equals(object obj, IEqualityComparer comp)
        {
            // The type pattern returns false for null and for any object that is not a
            // SipIntercomStateChange, instead of throwing.
            return (obj is SipIntercomStateChange thatActions) && this.Equals(thatActions, comp);
        }
        
        public bool Equals(SipIntercomStateChange obj)
        {
            // Same field order as the comparer overload, but uses FSharp.Core's default structural
            // equality, so two distinct arrays holding the same actions are equal.
            return (this != null) ? (obj != null && (CurrentState.Equals(obj.CurrentState) && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<TransitionAction[]>(PendingActions, obj.PendingActions) && (RowNumber == obj.RowNumber && ClickMode.Equals(obj.ClickMode))))) : (obj == null);
        }
        
        public sealed override bool Equals(object obj)
        {
            return (obj is SipIntercomStateChange thatActions) && this.Equals(thatActions);
        }
    }
    
    /// <summary>
    /// Holds no state; each GetState call depends only on its argument.
    /// </summary>
    [Serializable]
    public class SipIntercomStateMachine
    {
        /// <summary>
        /// Returns a fresh SipIntercomStateChange for every call, including the fallback, so
        /// callers never share instances.
        /// </summary>
        public static SipIntercomStateChange GetState(SipIntercomStatePreconditions state)
        {
            SipIntercomStateChange sipIntercomStateChange;

            // Only tags 0, 2, 4, 5 and 7 have rules, and every other tag goes to the default
            // fallback. Within a case the first true condition wins, so reordering branches
            // changes results wherever conditions overlap.
            switch (state.previousStateValue.Tag)
            {
                // Reads only farendCh, farendMic, hasFarEnd and selfMic, so farendEst, gwDrop and
                // outgoing have no effect here. If all four flags are false, every branch needs at
                // least one of them true, and the fallback is chosen.
                case 0:
                    if (state.farendChValue && state.farendMicValue && state.hasFarEndValue && !state.selfMicValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.URing, new[] { TransitionAction.ArStopUser, TransitionAction.HsEnd }, 32, ClickHandlerMode.Disabled);
                    }
                    else if (state.farendChValue && state.farendMicValue && state.hasFarEndValue && state.selfMicValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.AllBusy, Array.Empty<TransitionAction>(), 31, ClickHandlerMode.Standard);
                    }
                    else if (!state.farendChValue && !state.farendMicValue && state.hasFarEndValue && state.selfMicValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.IRing, new[] { TransitionAction.DropCall, TransitionAction.ArStopAuto, TransitionAction.HsEnd }, 33, ClickHandlerMode.Disabled);
                    }
                    else if (!state.farendChValue && !state.farendMicValue && !state.hasFarEndValue && state.selfMicValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.Offline, new[] { TransitionAction.DropCall, TransitionAction.ArStopAuto, TransitionAction.HsEnd }, 34, ClickHandlerMode.Disabled);
                    }
                    else
                    {
                        // The fallback keeps previousStateValue as the state and marks the result
                        // with Invalid, row 0 and Disabled clicks.
                        sipIntercomStateChange = new SipIntercomStateChange(state.previousStateValue, new[] { TransitionAction.Invalid }, 0, ClickHandlerMode.Disabled);
                    }
                    break;

                // Every rule in this case requires gwDrop to be false, so any input with gwDrop
                // true falls to the fallback.
                case 2:
                    if (state.hasFarEndValue && state.farendChValue && state.farendMicValue && !state.gwDropValue && !state.selfMicValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.URing, new[] { TransitionAction.ReceiveCall, TransitionAction.HsStart }, 13, ClickHandlerMode.Standard);
                    }
                    else if (state.hasFarEndValue && !state.farendEstValue && !state.farendMicValue && !state.gwDropValue && !state.selfMicValue)
                    {
                        // farendCh is not tested here, so Idle is reached whether it is true or
                        // false. Row 13 cannot take these inputs first, because it needs farendMic
                        // true.
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.Idle, Array.Empty<TransitionAction>(), 11, ClickHandlerMode.Standard);
                    }
                    else if (state.hasFarEndValue && !state.farendEstValue && !state.farendMicValue && !state.gwDropValue && state.selfMicValue && !state.farendChValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.IRing, new[] { TransitionAction.PlayRing, TransitionAction.ArStartInit, TransitionAction.HsStart }, 12, ClickHandlerMode.Standard);
                    }
                    else if (!state.hasFarEndValue && !state.farendEstValue && !state.farendMicValue && !state.gwDropValue && !state.farendChValue && !state.selfMicValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.Offline, Array.Empty<TransitionAction>(), 14, ClickHandlerMode.Disabled);
                    }
                    else
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(state.previousStateValue, new[] { TransitionAction.Invalid }, 0, ClickHandlerMode.Disabled);
                    }
                    break;

                // Row 24 is tested first and needs only hasFarEnd false and selfMic true, so it
                // catches those inputs whatever the other flags are. hasFarEnd false with selfMic
                // false matches no rule in this case, because every later rule requires hasFarEnd.
                case 4:
                    if (!state.hasFarEndValue && state.selfMicValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.Offline, new[] { TransitionAction.DropCall, TransitionAction.StopRing, TransitionAction.ArStopAuto, TransitionAction.HsEnd }, 24, ClickHandlerMode.Disabled);
                    }
                    else if (state.hasFarEndValue && state.selfMicValue && state.farendChValue && state.farendEstValue && state.farendMicValue && !state.gwDropValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.AllBusy, new[] { TransitionAction.StopRing, TransitionAction.ArConnectInit, TransitionAction.HsUpdate }, 22, ClickHandlerMode.Standard);
                    }
                    else if (state.hasFarEndValue && !state.selfMicValue && state.farendChValue && !state.farendEstValue && state.farendMicValue && !state.gwDropValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.URing, new[] { TransitionAction.StopRing, TransitionAction.ArStopUser, TransitionAction.HsEnd }, 21, ClickHandlerMode.Disabled);
                    }
                    else if (state.hasFarEndValue && state.selfMicValue && state.farendChValue && !state.farendEstValue && state.farendMicValue && !state.gwDropValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.IRing, new[] { TransitionAction.StopRing }, 20, ClickHandlerMode.Standard);
                    }
                    else if (state.hasFarEndValue && state.selfMicValue && !state.farendEstValue && !state.farendMicValue && state.gwDropValue)
                    {
                        // Among the rules here that require hasFarEnd, this is the only one that
                        // accepts gwDrop true. It does not test farendCh.
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.IRing, new[] { TransitionAction.DropCall, TransitionAction.StopRing, TransitionAction.ArStopAuto, TransitionAction.HsEnd, TransitionAction.GatewayUnavailable }, 23, ClickHandlerMode.Disabled);
                    }
                    else if (state.hasFarEndValue && !state.selfMicValue && state.farendChValue && !state.farendEstValue && !state.farendMicValue && !state.gwDropValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.Idle, new[] { TransitionAction.StopRing, TransitionAction.ArStopUser, TransitionAction.HsEnd }, 19, ClickHandlerMode.Standard);
                    }
                    else if (state.hasFarEndValue && state.selfMicValue && state.farendChValue && !state.farendEstValue && !state.farendMicValue && !state.gwDropValue)
                    {
                        // Rows 18 and 16 both stay in IRing with no actions. They differ only in
                        // farendCh, and the differing row id records which one matched.
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.IRing, Array.Empty<TransitionAction>(), 18, ClickHandlerMode.Standard);
                    }
                    else if (state.hasFarEndValue && !state.selfMicValue && !state.farendChValue && !state.farendEstValue && !state.farendMicValue && !state.gwDropValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.Idle, Array.Empty<TransitionAction>(), 17, ClickHandlerMode.Standard);
                    }
                    else if (state.hasFarEndValue && state.selfMicValue && !state.farendChValue && !state.farendEstValue && !state.farendMicValue && !state.gwDropValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.IRing, Array.Empty<TransitionAction>(), 16, ClickHandlerMode.Standard);
                    }
                    else
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(state.previousStateValue, new[] { TransitionAction.Invalid }, 0, ClickHandlerMode.Disabled);
                    }
                    break;

                // Row 4 comes first and ignores outgoing and farendEst. Example: hasFarEnd,
                // farendCh, farendMic, selfMic and outgoing all true with farendEst false skips
                // row 4 (selfMic), row 9 (outgoing) and row 8 (farendEst). It also misses rows 7,
                // 6, 5, 3 and 2, which all need farendMic false, so it ends in the fallback.
                case 5:
                    if (state.hasFarEndValue && state.farendChValue && state.farendMicValue && !state.selfMicValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.URing, new[] { TransitionAction.ReceiveCall, TransitionAction.HsStart }, 4, ClickHandlerMode.Standard);
                    }
                    else if (state.hasFarEndValue && state.farendChValue && state.farendMicValue && state.selfMicValue && !state.outgoingValue)
                    {
                        // Rows 9 and 8 split the all-connected case on outgoing, and row 8 also
                        // requires farendEst.
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.AllBusy, new[] { TransitionAction.ArStartAccept, TransitionAction.HsStart }, 9, ClickHandlerMode.Standard);
                    }
                    else if (state.farendEstValue && state.hasFarEndValue && state.farendChValue && state.farendMicValue && state.selfMicValue && state.outgoingValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.AllBusy, new[] { TransitionAction.ArStartConnectInit, TransitionAction.HsStart }, 8, ClickHandlerMode.Standard);
                    }
                    else if (state.hasFarEndValue && state.selfMicValue && state.farendChValue && !state.farendMicValue)
                    {
                        // Rows 7 and 6 run the same actions and differ only in farendCh and the
                        // recorded row id.
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.IRing, new[] { TransitionAction.PlayRing, TransitionAction.ArStartInit, TransitionAction.HsStart }, 7, ClickHandlerMode.Standard);
                    }
                    else if (state.hasFarEndValue && state.selfMicValue && !state.farendChValue && !state.farendMicValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.IRing, new[] { TransitionAction.PlayRing, TransitionAction.ArStartInit, TransitionAction.HsStart }, 6, ClickHandlerMode.Standard);
                    }
                    else if (!state.farendEstValue && !state.farendMicValue && !state.farendChValue && !state.hasFarEndValue && state.selfMicValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.Offline, Array.Empty<TransitionAction>(), 5, ClickHandlerMode.Disabled);
                    }
                    else if (!state.farendEstValue && !state.farendMicValue && !state.gwDropValue && state.hasFarEndValue && !state.selfMicValue)
                    {
                        // Unlike rows 5 and 2, rows 3 and 2 also require gwDrop false, and they
                        // split on hasFarEnd into Idle or Offline.
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.Idle, Array.Empty<TransitionAction>(), 3, ClickHandlerMode.Standard);
                    }
                    else if (!state.farendEstValue && !state.farendMicValue && !state.gwDropValue && !state.hasFarEndValue && !state.selfMicValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.Offline, Array.Empty<TransitionAction>(), 2, ClickHandlerMode.Disabled);
                    }
                    else
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(state.previousStateValue, new[] { TransitionAction.Invalid }, 0, ClickHandlerMode.Disabled);
                    }
                    break;

                // Like case 0, this case never reads farendEst, gwDrop or outgoing.
                case 7:
                    if (state.farendChValue && state.farendMicValue && state.hasFarEndValue && !state.selfMicValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.URing, new[] { TransitionAction.HsUpdate }, 26, ClickHandlerMode.Standard);
                    }
                    else if (state.farendChValue && state.farendMicValue && state.hasFarEndValue && state.selfMicValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.AllBusy, new[] { TransitionAction.StopRung, TransitionAction.ArStartAccept, TransitionAction.HsUpdate }, 28, ClickHandlerMode.Standard);
                    }
                    else if (!state.farendChValue && !state.farendMicValue && state.hasFarEndValue && !state.selfMicValue)
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.Idle, new[] { TransitionAction.StopRung, TransitionAction.HsMissed }, 27, ClickHandlerMode.Standard);
                    }
                    else if (!state.hasFarEndValue && !state.selfMicValue)
                    {
                        // Needs only hasFarEnd false and selfMic false. hasFarEnd false with
                        // selfMic true matches nothing here, because the three earlier rules all
                        // require hasFarEnd, so it falls back.
                        sipIntercomStateChange = new SipIntercomStateChange(IntercomState.Offline, new[] { TransitionAction.StopRung, TransitionAction.HsMissed }, 29, ClickHandlerMode.Disabled);
                    }
                    else
                    {
                        sipIntercomStateChange = new SipIntercomStateChange(state.previousStateValue, new[] { TransitionAction.Invalid }, 0, ClickHandlerMode.Disabled);
                    }
                    break;

                // Tags with no rules of their own, such as 1, 3 and 6, produce the same Invalid
                // fallback as an unmatched flag combination.
                default:
                    sipIntercomStateChange = new SipIntercomStateChange(state.previousStateValue, new[] { TransitionAction.Invalid }, 0, ClickHandlerMode.Disabled);
                    break;
            }

            return sipIntercomStateChange;
        }
    }
}
