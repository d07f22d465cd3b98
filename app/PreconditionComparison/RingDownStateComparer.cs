/*
 * Orders RingDownStatePreconditions two ways that give the same result for any pair, each turning
 * five bool flags into 0 or 1 and returning the first nonzero difference. Neither method keeps
 * state or calls the other, so either can be used alone.
 */
using C9StateMachine;
using Microsoft.FSharp.Core;

namespace PreconditionComparison
{
    /// <summary>
    /// Orders ring-down preconditions by hasFarEnd, peerActive, peerHold, selfActive, then
    /// selfHold; false sorts before true and the first differing flag decides.
    /// </summary>
    internal static class RingDownStateComparer {
        /// <summary>
        /// Example: hasFarEnd true in both, peerActive false in both, and peerHold true here but
        /// false in obj gives 0, 0, then 1 - 0 = 1. This record sorts after obj without selfActive
        /// or selfHold being read.
        /// </summary>
        internal static int CompareRingDownFlags(RingDownStatePreconditions @this, RingDownStatePreconditions obj, Unit unitVar)
        {
            int num;
            var thisValue = @this.hasFarEnd;
            var otherValue = obj.hasFarEnd;
            // Each step returns only -1, 0 or 1; a true against false on hasFarEnd settles the
            // order regardless of later flags.
            num = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            // Both branches return the same value, so a caller sees only -1 or 1 from here; only 0
            // continues to the next flag.
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            thisValue = @this.peerActive;
            otherValue = obj.peerActive;
            var num1 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            thisValue = @this.peerHold;
            otherValue = obj.peerHold;
            var num2 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            // selfActive is read only after hasFarEnd, peerActive and peerHold all tie, so the
            // self flags rank below every peer flag.
            thisValue = @this.selfActive;
            otherValue = obj.selfActive;
            var num3 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            thisValue = @this.selfHold;
            otherValue = obj.selfHold;
            // 0 here means all five flags match.
            return ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
        }
    
        /// <summary>
        /// Same field order and results as CompareRingDownFlags; keep the two in step so both
        /// orderings agree.
        /// </summary>
        internal static int CompareRingDownFlagsAlt(RingDownStatePreconditions @this, RingDownStatePreconditions objTemp, Unit unitVar)
        {
            // Apart from the parameter name objTemp, each step matches CompareRingDownFlags, so
            // the results agree for every pair, including 0 when all five flags match.
            int num;
            var thisValue = @this.hasFarEnd;
            var otherValue = objTemp.hasFarEnd;
            num = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            thisValue = @this.peerActive;
            otherValue = objTemp.peerActive;
            var num1 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            thisValue = @this.peerHold;
            otherValue = objTemp.peerHold;
            var num2 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            thisValue = @this.selfActive;
            otherValue = objTemp.selfActive;
            var num3 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            // selfHold is the least significant key and is read only when the four earlier flags
            // tie.
            thisValue = @this.selfHold;
            otherValue = objTemp.selfHold;
            return ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
        }
    }
}
