// Stands in for SipIntercomComparers, which no part holds: the field-by-field ordering, hashing and
// equality that SipIntercomStatePreconditions and SipIntercomStateChange hand on, over the fields
// in their declared order (false before true, as in the other comparers of this folder).
using System.Collections;
using C9StateMachine;
using Microsoft.FSharp.Core;

namespace PreconditionComparison
{
    /// <summary>
    /// Each compare step runs only while all earlier fields tie, and the first non-zero difference
    /// is returned. Equality and hashing cover all eight precondition fields, including the three
    /// that CompareSipPreconditions leaves to its caller.
    /// </summary>
    internal static class SipIntercomComparers
    {
        /// <summary>
        /// The fields after PreviousState, FarendCh and FarendEst, which the caller has compared.
        /// </summary>
        internal static int CompareSipPreconditions(SipIntercomStatePreconditions @this, SipIntercomStatePreconditions obj, Unit unitVar)
        {
            // The order is farendMic, gwDrop, hasFarEnd, outgoing, selfMic. For example,
            // this.farendMicValue true against obj.farendMicValue false gives 1, and no later flag
            // is read.
            int num = Flag(@this.farendMicValue, obj.farendMicValue);
            num = num != 0 ? num : Flag(@this.gwDropValue, obj.gwDropValue);
            num = num != 0 ? num : Flag(@this.hasFarEndValue, obj.hasFarEndValue);
            num = num != 0 ? num : Flag(@this.outgoingValue, obj.outgoingValue);
            return num != 0 ? num : Flag(@this.selfMicValue, obj.selfMicValue);
        }

        /// <summary>
        /// Forwards unchanged, so the generic and non-generic orderings always agree.
        /// </summary>
        internal static int CompareSipPreconditionsGeneric(SipIntercomStatePreconditions @this, SipIntercomStatePreconditions obj, Unit unitVar)
        {
            return CompareSipPreconditions(@this, obj, unitVar);
        }

        internal static int SipPreconditionsHash(IEqualityComparer comp, SipIntercomStatePreconditions @this, Unit unitVar)
        {
            int num = 0;
            foreach (bool flag in new[] { @this.selfMicValue, @this.outgoingValue, @this.hasFarEndValue, @this.gwDropValue, @this.farendMicValue, @this.farendEstValue, @this.farendChValue })
            {
                // Each flag adds 0 or 1 to a mix of num shifted left by 6 and right by 2, so the
                // order of the flags changes the hash. From num 0, a true first flag gives
                // -1640531527 + 1.
                num = -1640531527 + ((flag ? 1 : 0) + ((num << 6) + (num >> 2)));
            }
            // The previous state is folded in last, through the same comparer the equality check
            // uses, so values equal under that comparer hash alike.
            return -1640531527 + (@this.previousStateValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        }

        internal static bool SipPreconditionsEquals(SipIntercomStatePreconditions @this, SipIntercomStatePreconditions obj, IEqualityComparer comp, Unit unitVar)
        {
            // A null obj is never equal. The previous state goes through comp, and the seven flags
            // use plain bool equality.
            return obj != null && @this.previousStateValue.Equals(obj.previousStateValue, comp)
                && @this.farendChValue == obj.farendChValue && @this.farendEstValue == obj.farendEstValue
                && @this.farendMicValue == obj.farendMicValue && @this.gwDropValue == obj.gwDropValue
                && @this.hasFarEndValue == obj.hasFarEndValue && @this.outgoingValue == obj.outgoingValue
                && @this.selfMicValue == obj.selfMicValue;
        }

        /// <summary>
        /// The whole ordering of two state changes: state, actions, row, click mode.
        /// </summary>
        internal static int CompareSipStateChangeGeneric(SipIntercomStateChange @this, SipIntercomStateChange obj, Unit unitVar)
        {
            // Uses the F# generic comparer and passes obj both as the untyped and as the typed
            // argument.
            return CompareSipStateChangeWith(LanguagePrimitives.GenericComparer, @this, obj, obj, unitVar);
        }

        internal static int CompareSipStateChangeWith(IComparer comp, SipIntercomStateChange @this, object obj, SipIntercomStateChange objTyped, Unit unitVar)
        {
            if (objTyped == null)
            {
                // A null other value sorts first, so this instance ranks after it.
                return 1;
            }
            int num = @this.CurrentState.CompareTo(objTyped.CurrentState, comp);
            num = num != 0 ? num : LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.PendingActions, objTyped.PendingActions);
            // RowNumber uses its own CompareTo and ignores comp.
            num = num != 0 ? num : @this.RowNumber.CompareTo(objTyped.RowNumber);
            return num != 0 ? num : @this.ClickMode.CompareTo(objTyped.ClickMode, comp);
        }

        private static int Flag(bool a, bool b)
        {
            // true against false gives 1, false against true gives -1, and equal flags give 0.
            return (a ? 1 : 0) - (b ? 1 : 0);
        }
    }
}
