using C9StateMachine;
using Microsoft.FSharp.Core;

namespace PreconditionComparison
{
    /// <summary>
    /// Orders ring-down preconditions by hasFarEnd, peerActive, peerHold, selfActive, then
    /// selfHold; false sorts before true and the first differing flag decides.
    /// </summary>
    internal static class RingDownStateComparer {
        internal static int CompareRingDownFlags(RingDownStatePreconditions @this, RingDownStatePreconditions obj, Unit unitVar)
        {
            int num;
            var variableTemp1 = @this.hasFarEnd;
            var variableTemp2 = obj.hasFarEnd;
            // Each step returns only -1, 0 or 1; a true against false on hasFarEnd settles the
            // order regardless of later flags.
            num = ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            variableTemp1 = @this.peerActive;
            variableTemp2 = obj.peerActive;
            var num1 = ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            variableTemp1 = @this.peerHold;
            variableTemp2 = obj.peerHold;
            var num2 = ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            variableTemp1 = @this.selfActive;
            variableTemp2 = obj.selfActive;
            var num3 = ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            variableTemp1 = @this.selfHold;
            variableTemp2 = obj.selfHold;
            // 0 here means all five flags match.
            return ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
        }
    
        /// <summary>
        /// Same field order and results as CompareRingDownFlags; keep the two in step so both
        /// orderings agree.
        /// </summary>
        internal static int CompareRingDownFlagsAlt(RingDownStatePreconditions @this, RingDownStatePreconditions objTemp, Unit unitVar)
        {
            int num;
            var variableTemp1 = @this.hasFarEnd;
            var variableTemp2 = objTemp.hasFarEnd;
            num = ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            variableTemp1 = @this.peerActive;
            variableTemp2 = objTemp.peerActive;
            var num1 = ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            variableTemp1 = @this.peerHold;
            variableTemp2 = objTemp.peerHold;
            var num2 = ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            variableTemp1 = @this.selfActive;
            variableTemp2 = objTemp.selfActive;
            var num3 = ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            variableTemp1 = @this.selfHold;
            variableTemp2 = objTemp.selfHold;
            return ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
        }
    }
}
