/*
 * Gives two orderings over CdtPrivacyPreconditions that return the same result for any pair: each
 * turns five bool flags into 0 or 1, subtracts, and stops at the first nonzero difference. Both
 * are static helpers that take the two records plus an F# Unit argument and share no state, so
 * they can be called in any order.
 */
using C9StateMachine;
using Microsoft.FSharp.Core;

namespace PreconditionComparison
{
    /// <summary>
    /// Orders privacy preconditions by SelfActiveValue, PeerActiveValue, SelfPrivateValue,
    /// PeerPrivateValue, then PeerExclusiveHoldValue; false sorts before true and the first
    /// difference decides.
    /// </summary>
    internal static class CdtPrivacyComparer {
        /// <summary>
        /// Example: this record has SelfActiveValue false and PeerActiveValue true, and obj has
        /// both false. The first step gives 0 - 0 = 0 and falls through, and the second gives 1 - 0
        /// = 1, which is returned without reading the three remaining flags.
        /// </summary>
        internal static int ComparePrivacyStates(CdtPrivacyPreconditions @this, CdtPrivacyPreconditions obj, Unit unitVar)
        {
            int num;
            var thisValue = @this.SelfActiveValue;
            var otherValue = obj.SelfActiveValue;
            // Each flag maps to 0 or 1, so each step returns only -1, 0 or 1.
            num = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            // The two sign checks return the difference itself, so callers may rely on the sign
            // and, for this type, also on the magnitude being 1.
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            thisValue = @this.PeerActiveValue;
            otherValue = obj.PeerActiveValue;
            var num1 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            thisValue = @this.SelfPrivateValue;
            otherValue = obj.SelfPrivateValue;
            var num2 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            thisValue = @this.PeerPrivateValue;
            otherValue = obj.PeerPrivateValue;
            var num3 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            thisValue = @this.PeerExclusiveHoldValue;
            otherValue = obj.PeerExclusiveHoldValue;
            // The last flag's difference is the result; 0 means all five flags match.
            return ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
        }
    
        /// <summary>
        /// Same order and results as ComparePrivacyStates; change both together or the two
        /// orderings will disagree.
        /// </summary>
        internal static int ComparePrivacyStatesAlt(CdtPrivacyPreconditions @this, CdtPrivacyPreconditions objTemp, Unit unitVar)
        {
            // The only difference from the first method is the parameter name objTemp, so a result
            // of 0 from either method means the five flags match.
            int num;
            var thisValue = @this.SelfActiveValue;
            var otherValue = objTemp.SelfActiveValue;
            num = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            thisValue = @this.PeerActiveValue;
            otherValue = objTemp.PeerActiveValue;
            var num1 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            thisValue = @this.SelfPrivateValue;
            otherValue = objTemp.SelfPrivateValue;
            var num2 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            thisValue = @this.PeerPrivateValue;
            otherValue = objTemp.PeerPrivateValue;
            var num3 = ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            // PeerExclusiveHoldValue is reached only when the four earlier flags tie, which makes
            // it the least significant key in this order.
            thisValue = @this.PeerExclusiveHoldValue;
            otherValue = objTemp.PeerExclusiveHoldValue;
            return ((thisValue) ? 1 : 0) - ((otherValue) ? 1 : 0);
        }
    }
}
