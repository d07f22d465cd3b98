/*
 * Defines a lexicographic ordering and equality tests over the flag fields of
 * CdtStatePreconditions, and a continuation-style comparison for CdtStateChange. The precondition
 * ordering is a chain of four methods, each comparing one group of bool flags and calling the next
 * group's method only on a tie. To compare whole records, call CompareLowerFlags or
 * CompareLowerFlagsAlt; calling a later link on its own skips the earlier groups. Equality is
 * split the same way, with LowerFlagsEqual handing its mid and tail checks to TailFlagsEqual. The
 * state-change comparers take a prior result n so they can finish a comparison begun elsewhere,
 * then order ringActions, stateMachine, rowId and clickAction.
 */
using C9StateMachine;
using Microsoft.FSharp.Core;

namespace PreconditionComparison
{
    /// <summary>
    /// Comparison and equality for desk state preconditions. The flags are split into groups and
    /// chained lower, upper, mid, tail, so full ordering starts at CompareLowerFlags.
    /// </summary>
    internal static class CdtStateComparer {
        /// <summary>
        /// Last link of the chain: tailFlag1 through tailFlag5 in order, false before true. It
        /// returns the final flag difference directly, so 0 here means the whole record compared
        /// equal.
        /// </summary>
        internal static int CompareTailFlags(CdtStatePreconditions @this, CdtStatePreconditions obj, Unit unitVar)
        {
            int num;
            var thisValue = @this.tailFlag1;
            var otherValue = obj.tailFlag1;
            // Example: tailFlag1 false here and true in obj gives 0 - 1 = -1, so this record sorts
            // first whatever tailFlag2 to tailFlag5 hold.
            num = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            thisValue = @this.tailFlag2;
            otherValue = obj.tailFlag2;
            var num1 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            thisValue = @this.tailFlag3;
            otherValue = obj.tailFlag3;
            var num2 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            thisValue = @this.tailFlag4;
            otherValue = obj.tailFlag4;
            var num3 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            // tailFlag5 is the least significant key in the whole precondition ordering. When this
            // method is reached through CompareLowerFlags, it is read only after every lower,
            // upper and mid flag and tailFlag1 to tailFlag4 have tied.
            thisValue = @this.tailFlag5;
            otherValue = obj.tailFlag5;
            return ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
        }
    
        /// <summary>
        /// Compares midFlag1 through midFlag4 and falls through to the tail group only when all
        /// four match.
        /// </summary>
        internal static int CompareMidFlags(CdtStatePreconditions @this, CdtStatePreconditions obj, Unit unitVar)
        {
            int num;
            var thisValue = @this.midFlag1;
            var otherValue = obj.midFlag1;
            // Example: midFlag1 true in both, then midFlag2 false here and true in obj, gives 0 -
            // 1 = -1, which is returned before midFlag3 or any tail flag is read.
            num = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            thisValue = @this.midFlag2;
            otherValue = obj.midFlag2;
            var num1 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            thisValue = @this.midFlag3;
            otherValue = obj.midFlag3;
            var num2 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            thisValue = @this.midFlag4;
            otherValue = obj.midFlag4;
            var num3 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            // null is passed as the F# unit value for the Unit argument. A nonzero result from the
            // tail group passes back up unchanged, so a mismatch deep in the chain still yields -1
            // or 1 at the entry point.
            return CompareTailFlags(@this, obj, null);
        }
    
        /// <summary>
        /// Compares upperFlag1 through upperFlag4 and falls through to the mid group when all four
        /// match.
        /// </summary>
        internal static int CompareUpperFlags(CdtStatePreconditions @this, CdtStatePreconditions obj, Unit unitVar)
        {
            // Reached from CompareLowerFlags only after all four lower flags tie. Called directly,
            // it orders records by the upper, mid and tail flags only.
            int num;
            var thisValue = @this.upperFlag1;
            var otherValue = obj.upperFlag1;
            // upperFlag1 outranks every mid and tail flag, so a difference here ends the whole
            // comparison.
            num = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            thisValue = @this.upperFlag2;
            otherValue = obj.upperFlag2;
            var num1 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            thisValue = @this.upperFlag3;
            otherValue = obj.upperFlag3;
            var num2 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            thisValue = @this.upperFlag4;
            otherValue = obj.upperFlag4;
            var num3 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            // The call depth is fixed: lower calls upper, upper calls mid, mid calls tail, and
            // tail returns. There is no recursion and no loop.
            return CompareMidFlags(@this, obj, null);
        }
    
        /// <summary>
        /// Entry point of the full ordering: lower, then upper, then mid, then tail flags.
        /// baseValue is not ordered, so records differing only in baseValue compare as 0 yet are
        /// unequal under LowerFlagsEqual.
        /// </summary>
        internal static int CompareLowerFlags(CdtStatePreconditions @this, CdtStatePreconditions obj, Unit unitVar)
        {
            // The lower group is the most significant: lowerFlag1 true against false returns 1
            // even if every later flag points the other way.
            int num;
            var thisValue = @this.lowerFlag1;
            var otherValue = obj.lowerFlag1;
            // Worked example: two records are equal in every lower, upper and mid flag, with
            // tailFlag2 true here and false in obj. Lower, upper and mid each give 0. The tail
            // step gives 0 on tailFlag1 and 1 - 0 = 1 on tailFlag2, so CompareLowerFlags returns
            // 1.
            num = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            thisValue = @this.lowerFlag2;
            otherValue = obj.lowerFlag2;
            var num1 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            thisValue = @this.lowerFlag3;
            otherValue = obj.lowerFlag3;
            var num2 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            thisValue = @this.lowerFlag4;
            otherValue = obj.lowerFlag4;
            var num3 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            // Only reached when all four lower flags tie.
            return CompareUpperFlags(@this, obj, null);
        }
    
        /// <summary>
        /// The Alt chain repeats the same group order and field order as the first chain; both must
        /// change together to keep one ordering.
        /// </summary>
        internal static int CompareTailFlagsAlt(CdtStatePreconditions @this, CdtStatePreconditions objTemp, Unit unitVar)
        {
            int num;
            var thisValue = @this.tailFlag1;
            var otherValue = objTemp.tailFlag1;
            num = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            thisValue = @this.tailFlag2;
            otherValue = objTemp.tailFlag2;
            var num1 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            thisValue = @this.tailFlag3;
            otherValue = objTemp.tailFlag3;
            var num2 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            thisValue = @this.tailFlag4;
            otherValue = objTemp.tailFlag4;
            var num3 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            thisValue = @this.tailFlag5;
            otherValue = objTemp.tailFlag5;
            // Returning this difference directly is what makes 0 from the Alt entry point mean
            // that every flag in all four groups matched.
            return ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
        }
    
        /// <summary>
        /// Mid link of the Alt chain: four midFlag checks, then CompareTailFlagsAlt on a tie. It
        /// never calls into the first chain, so the two chains stay independent.
        /// </summary>
        internal static int CompareMidFlagsAlt(CdtStatePreconditions @this, CdtStatePreconditions objTemp, Unit unitVar)
        {
            int num;
            var thisValue = @this.midFlag1;
            var otherValue = objTemp.midFlag1;
            num = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            thisValue = @this.midFlag2;
            otherValue = objTemp.midFlag2;
            var num1 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            thisValue = @this.midFlag3;
            otherValue = objTemp.midFlag3;
            var num2 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            thisValue = @this.midFlag4;
            otherValue = objTemp.midFlag4;
            var num3 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            return CompareTailFlagsAlt(@this, objTemp, null);
        }
    
        /// <summary>
        /// Upper link of the Alt chain. It is reached from CompareLowerFlagsAlt after the lower
        /// flags tie, and hands off to CompareMidFlagsAlt after upperFlag1 to upperFlag4 tie.
        /// </summary>
        internal static int CompareUpperFlagsAlt(CdtStatePreconditions @this, CdtStatePreconditions objTemp, Unit unitVar)
        {
            int num;
            var thisValue = @this.upperFlag1;
            var otherValue = objTemp.upperFlag1;
            num = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            thisValue = @this.upperFlag2;
            otherValue = objTemp.upperFlag2;
            var num1 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            thisValue = @this.upperFlag3;
            otherValue = objTemp.upperFlag3;
            var num2 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            thisValue = @this.upperFlag4;
            otherValue = objTemp.upperFlag4;
            var num3 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            return CompareMidFlagsAlt(@this, objTemp, null);
        }
    
        /// <summary>
        /// Entry point of the Alt chain, with the same result as CompareLowerFlags for any pair.
        /// </summary>
        internal static int CompareLowerFlagsAlt(CdtStatePreconditions @this, CdtStatePreconditions objTemp, Unit unitVar)
        {
            // As in CompareLowerFlags, baseValue is never read here, so it takes no part in the
            // Alt ordering either.
            int num;
            var thisValue = @this.lowerFlag1;
            var otherValue = objTemp.lowerFlag1;
            // Example: lowerFlag1 false in both, then lowerFlag2 true here and false in objTemp,
            // gives 0 and then 1 - 0 = 1. That is the same answer CompareLowerFlags gives for
            // those records.
            num = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            thisValue = @this.lowerFlag2;
            otherValue = objTemp.lowerFlag2;
            var num1 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            thisValue = @this.lowerFlag3;
            otherValue = objTemp.lowerFlag3;
            var num2 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            thisValue = @this.lowerFlag4;
            otherValue = objTemp.lowerFlag4;
            var num3 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            return CompareUpperFlagsAlt(@this, objTemp, null);
        }
    
        /// <summary>
        /// True only if midFlag1 through midFlag4 and tailFlag1 through tailFlag5 all match. It is
        /// the tail step of LowerFlagsEqual, so the upper flags must already have been checked.
        /// </summary>
        internal static System.Boolean TailFlagsEqual(CdtStatePreconditions @this, CdtStatePreconditions obj, Unit unitVar)
        {
            // The && chains short-circuit, so the first mismatching field stops the test. The
            // nested ifs add no extra condition, and any failed branch drops to the shared return
            // false.
            if ((((@this.midFlag1 == obj.midFlag1) && (@this.midFlag2 == obj.midFlag2)) && (@this.midFlag3 == obj.midFlag3))) {
                if (((((@this.midFlag4 == obj.midFlag4) && (@this.tailFlag1 == obj.tailFlag1)) && (@this.tailFlag2 == obj.tailFlag2)) && (@this.tailFlag3 == obj.tailFlag3))) {
                    if ((@this.tailFlag4 == obj.tailFlag4)) {
                        // Reached only when the mid flags and tailFlag1 to tailFlag4 match, so the
                        // result rests on tailFlag5 alone.
                        return @this.tailFlag5 == obj.tailFlag5;
                    }
                }
            }

            return false;
        }
    
        /// <summary>
        /// Full equality: baseValue, the lower and upper flags, then the mid and tail flags through
        /// TailFlagsEqual. Every flag field and baseValue must match.
        /// </summary>
        internal static System.Boolean LowerFlagsEqual(CdtStatePreconditions @this, CdtStatePreconditions obj, Unit unitVar)
        {
            // Example: two records identical except for lowerFlag3 fail at the fourth && operand
            // and return false without reading any upper, mid or tail flag.
            if (((((((((@this.baseValue == obj.baseValue) && (@this.lowerFlag1 == obj.lowerFlag1)) && (@this.lowerFlag2 == obj.lowerFlag2)) && (@this.lowerFlag3 == obj.lowerFlag3)) && (@this.lowerFlag4 == obj.lowerFlag4)) && (@this.upperFlag1 == obj.upperFlag1)) && (@this.upperFlag2 == obj.upperFlag2)) && (@this.upperFlag3 == obj.upperFlag3))) {
                if ((@this.upperFlag4 == obj.upperFlag4)) {
                    // All upper flags are checked above before this call. TailFlagsEqual needs
                    // that, because it reads only the mid and tail flags.
                    return TailFlagsEqual(@this, obj, null);
                }
            }

            return false;
        }
    
        /// <summary>
        /// Checks upperFlag4 plus all mid and tail flags; upperFlag1 through upperFlag3, the lower
        /// flags and baseValue are not checked.
        /// </summary>
        internal static System.Boolean UpperFlagsEqual(CdtStatePreconditions @this, CdtStatePreconditions obj, Unit unitVar)
        {
            // Example: two records that differ only in lowerFlag1 or baseValue return true here
            // but false from LowerFlagsEqual.
            if (((((((((@this.upperFlag4 == obj.upperFlag4) && (@this.midFlag1 == obj.midFlag1)) && (@this.midFlag2 == obj.midFlag2)) && (@this.midFlag3 == obj.midFlag3)) && (@this.midFlag4 == obj.midFlag4)) && (@this.tailFlag1 == obj.tailFlag1)) && (@this.tailFlag2 == obj.tailFlag2)) && (@this.tailFlag3 == obj.tailFlag3))) {
                if ((@this.tailFlag4 == obj.tailFlag4)) {
                    return @this.tailFlag5 == obj.tailFlag5;
                }
            }

            return false;
        }

        /// <summary>
        /// Continues a comparison whose earlier result is n: a nonzero n is returned at once, and
        /// otherwise ringActions, then stateMachine, rowId and clickAction are compared.
        /// </summary>
        internal static int CompareStateChange(CdtStateChange @this, CdtStateChange obj, System.Int32 n, Unit unitVar)
        {
            // A nonzero n from an earlier comparison wins outright, so the fields compared here
            // only break ties. Pass 0 to compare a CdtStateChange from its ringActions onward.
            if (n != 0) {
                return n;
            }

            // ringActions arrays are compared with F#'s generic structural comparison rather than
            // by reference.
            var hc = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<RingAction[]>(LanguagePrimitives.GenericComparer, @this.ringActions, obj.ringActions);
            // hc matters here only for its sign and is returned unchanged, so its magnitude is
            // whatever the generic comparer yields and need not be limited to -1, 0 or 1.
            if (hc < 0) {
                return hc;
            }

            if (hc > 0) {
                return hc;
            }

            int num;
            // variableTemp1 holds F#'s generic comparer for the clickAction step at the end;
            // stateMachine and rowId use the < and > operators instead.
            var variableTemp1 = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            var variableTemp2 = @this.stateMachine;
            var variableTemp22 = obj.stateMachine;
            // (a > b ? 1 : 0) - (a < b ? 1 : 0) yields -1, 0 or 1 without subtracting the values
            // themselves, so it cannot overflow. Example: values 3 and 7 give 0 - 1 = -1.
            num = ((variableTemp2 > variableTemp22) ? 1 : 0) - ((variableTemp2 < variableTemp22) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            // variableTemp22 is reused to hold this record's rowId, so after this line it no
            // longer holds obj.stateMachine, and rowId is consulted only when stateMachine ties.
            variableTemp22 = @this.rowId;
            var variableTemp222 = obj.rowId;
            var num1 = ((variableTemp22 > variableTemp222) ? 1 : 0) - ((variableTemp22 < variableTemp222) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            // clickAction is the last key, and its CompareTo result is returned as is, so here too
            // the magnitude is set by that method.
            var clickMode = @this.clickAction;
            var otherClickMode = obj.clickAction;
            // clickAction is compared with the same generic comparer, so nested values follow F#
            // structural order.
            return clickMode.CompareTo((object)otherClickMode, variableTemp1);
        }
    
        /// <summary>
        /// Same sequence as CompareStateChange, but every structural step uses the supplied
        /// comparer so callers control how nested values order.
        /// </summary>
        internal static int CompareStateChangeWith(System.Collections.IComparer comp, CdtStateChange @this, CdtStateChange objTemp, System.Int32 n, Unit unitVar)
        {
            // stateMachine and rowId ignore comp and use plain < and >, so only the ringActions
            // and clickAction steps depend on the comparer passed in. n is honoured first, exactly
            // as in CompareStateChange.
            if (n != 0) {
                return n;
            }

            var hc = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<RingAction[]>(comp, @this.ringActions, objTemp.ringActions);
            if (hc < 0) {
                return hc;
            }

            if (hc > 0) {
                return hc;
            }

            int num;
            // variableTemp1 holds a stateMachine value here, not a comparer as in
            // CompareStateChange; comp is the only comparer in this method.
            var variableTemp1 = @this.stateMachine;
            var variableTemp22 = objTemp.stateMachine;
            num = ((variableTemp1 > variableTemp22) ? 1 : 0) - ((variableTemp1 < variableTemp22) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            // As in CompareStateChange, variableTemp22 is reused for this record's rowId once
            // stateMachine ties.
            variableTemp22 = @this.rowId;
            var variableTemp222 = objTemp.rowId;
            var num1 = ((variableTemp22 > variableTemp222) ? 1 : 0) - ((variableTemp22 < variableTemp222) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            var clickMode = @this.clickAction;
            var otherClickMode = objTemp.clickAction;
            // Passing comp here orders nested values in clickAction with the same comparer as the
            // ringActions step above.
            return clickMode.CompareTo((object)otherClickMode, comp);
        }
    }
}
