/*
 * Orders, hashes and tests equality of CdtBoxOnStatePreconditions values field by field. The two
 * compare methods rank only five flags, in the order hasFarEndFlag, peerConnectedFlag,
 * peerMicFlag, selfConnectedFlag, selfMicFlag. The hash and equality methods also take in
 * gwMicFlag, gwConnectedFlag and previousStateValue. None of the methods keeps state, so they can
 * be called in any order.
 */
using C9StateMachine;
using Microsoft.FSharp.Core;

namespace PreconditionComparison
{
    internal static class CdtBoxOnStateComparer {
        /// <summary>
        /// Returns the first nonzero flag difference in the order above, so the first flag that
        /// differs decides. False ranks before true, because true minus false is 1 and false minus
        /// true is -1. Example: this has hasFarEndFlag false and obj has it true, so the result is
        /// 0 - 1 = -1 at once, whatever the later flags hold.
        /// </summary>
        internal static int CompareBoxStates(CdtBoxOnStatePreconditions @this, CdtBoxOnStatePreconditions obj, Unit unitVar)
        {
            int num;
            var thisValue = @this.hasFarEndFlag;
            var otherValue = obj.hasFarEndFlag;
            num = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            thisValue = @this.peerConnectedFlag;
            otherValue = obj.peerConnectedFlag;
            var num1 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            thisValue = @this.peerMicFlag;
            otherValue = obj.peerMicFlag;
            var num2 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            thisValue = @this.selfConnectedFlag;
            otherValue = obj.selfConnectedFlag;
            var num3 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            thisValue = @this.selfMicFlag;
            otherValue = obj.selfMicFlag;
            // The last flag's difference is returned directly, so 0 here means all five compared
            // flags match, even if the gw flags or previousStateValue differ.
            return ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
        }
    
        /// <summary>
        /// Takes the same steps in the same field order as CompareBoxStates, so both return the
        /// same value for the same pair.
        /// </summary>
        internal static int CompareBoxStatesAlt(CdtBoxOnStatePreconditions @this, CdtBoxOnStatePreconditions objTemp, Unit unitVar)
        {
            int num;
            var thisValue = @this.hasFarEndFlag;
            var otherValue = objTemp.hasFarEndFlag;
            num = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            thisValue = @this.peerConnectedFlag;
            otherValue = objTemp.peerConnectedFlag;
            var num1 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            thisValue = @this.peerMicFlag;
            otherValue = objTemp.peerMicFlag;
            var num2 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            thisValue = @this.selfConnectedFlag;
            otherValue = objTemp.selfConnectedFlag;
            var num3 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            thisValue = @this.selfMicFlag;
            otherValue = objTemp.selfMicFlag;
            return ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
        }
    
        /// <summary>
        /// Folds eight fields into one int, starting from 0. Each step adds a fixed constant, the
        /// field's value (1 or 0 for a flag), num shifted left 6 and num shifted right 2 with the
        /// sign kept. Overflow wraps in the default unchecked context. Example first step with
        /// selfMicFlag true: -1640531527 + 1 + 0 + 0 = -1640531526.
        /// </summary>
        internal static int GetBoxStateHash(System.Collections.IEqualityComparer comp, CdtBoxOnStatePreconditions @this, Unit unitVar)
        {
            int num = 0;
            num = -1640531527 + ((@this.selfMicFlag ? 1 : 0) + ((num << 6) + (num >> (2))));
            num = -1640531527 + ((@this.selfConnectedFlag ? 1 : 0) + ((num << 6) + (num >> (2))));
            num = -1640531527 + ((@this.peerMicFlag ? 1 : 0) + ((num << 6) + (num >> (2))));
            num = -1640531527 + ((@this.peerConnectedFlag ? 1 : 0) + ((num << 6) + (num >> (2))));
            num = -1640531527 + ((@this.hasFarEndFlag ? 1 : 0) + ((num << 6) + (num >> (2))));
            num = -1640531527 + ((@this.gwMicFlag ? 1 : 0) + ((num << 6) + (num >> (2))));
            num = -1640531527 + ((@this.gwConnectedFlag ? 1 : 0) + ((num << 6) + (num >> (2))));
            // The state field is hashed through the same comparer that BoxStatesEqual passes to
            // its Equals call.
            num = -1640531527 + (@this.previousStateValue.GetHashCode(comp) + ((num << 6) + (num >> (2))));
            return num;
        }
    
        /// <summary>
        /// Returns false for a null obj, because the is test fails on null. It then checks
        /// previousStateValue with comp and each of the seven flags, stopping at the first
        /// mismatch, and returns true only when all eight fields match.
        /// </summary>
        internal static System.Boolean BoxStatesEqual(CdtBoxOnStatePreconditions @this, CdtBoxOnStatePreconditions obj, System.Collections.IEqualityComparer comp, Unit unitVar)
        {
            if (!((object)obj is CdtBoxOnStatePreconditions)) {
                return false;
            }

            CdtState eqTo = @this.previousStateValue;
            CdtState eqToTo = obj.previousStateValue;
            if (!(((eqTo.Equals(eqToTo, comp)) && (@this.gwConnectedFlag == obj.gwConnectedFlag)) && (@this.gwMicFlag == obj.gwMicFlag))) {
                return false;
            }

            if (!(((@this.hasFarEndFlag == obj.hasFarEndFlag) && (@this.peerConnectedFlag == obj.peerConnectedFlag)) && (@this.peerMicFlag == obj.peerMicFlag))) {
                return false;
            }

            if (!((@this.selfConnectedFlag == obj.selfConnectedFlag) && (@this.selfMicFlag == obj.selfMicFlag))) {
                return false;
            }

            return true;
        }
    }
}
