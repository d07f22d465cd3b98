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
        internal static int ComparePrivacyStates(CdtPrivacyPreconditions @this, CdtPrivacyPreconditions obj, Unit unitVar)
        {
            int num;
            var variableTemp1 = @this.SelfActiveValue;
            var variableTemp2 = obj.SelfActiveValue;
            // Each flag maps to 0 or 1, so each step returns only -1, 0 or 1.
            num = ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            variableTemp1 = @this.PeerActiveValue;
            variableTemp2 = obj.PeerActiveValue;
            var num1 = ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            variableTemp1 = @this.SelfPrivateValue;
            variableTemp2 = obj.SelfPrivateValue;
            var num2 = ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            variableTemp1 = @this.PeerPrivateValue;
            variableTemp2 = obj.PeerPrivateValue;
            var num3 = ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            variableTemp1 = @this.PeerExclusiveHoldValue;
            variableTemp2 = obj.PeerExclusiveHoldValue;
            // The last flag's difference is the result; 0 means all five flags match.
            return ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
        }
    
        /// <summary>
        /// Same order and results as ComparePrivacyStates; change both together or the two
        /// orderings will disagree.
        /// </summary>
        internal static int ComparePrivacyStatesAlt(CdtPrivacyPreconditions @this, CdtPrivacyPreconditions objTemp, Unit unitVar)
        {
            int num;
            var variableTemp1 = @this.SelfActiveValue;
            var variableTemp2 = objTemp.SelfActiveValue;
            num = ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            variableTemp1 = @this.PeerActiveValue;
            variableTemp2 = objTemp.PeerActiveValue;
            var num1 = ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            variableTemp1 = @this.SelfPrivateValue;
            variableTemp2 = objTemp.SelfPrivateValue;
            var num2 = ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            variableTemp1 = @this.PeerPrivateValue;
            variableTemp2 = objTemp.PeerPrivateValue;
            var num3 = ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
            if (num3 < 0) {
                return num3;
            }

            if (num3 > 0) {
                return num3;
            }

            variableTemp1 = @this.PeerExclusiveHoldValue;
            variableTemp2 = objTemp.PeerExclusiveHoldValue;
            return ((variableTemp1) ? 1 : 0) - ((variableTemp2) ? 1 : 0);
        }
    }
}
