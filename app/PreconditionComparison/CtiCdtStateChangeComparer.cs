/*
 * Orders CtiCdtStateChange values by code, then reason, then shouldSend, then rowNumber, and the
 * first field that differs decides. Both methods return -1, 0 or 1 and keep no state. The second
 * method adds a null test on an untyped object before taking the same steps.
 */
using C9StateMachine;
using Microsoft.FSharp.Core;

namespace PreconditionComparison
{
    internal static class CtiCdtStateChangeComparer {
        internal static int CompareCtiChanges(CtiCdtStateChange @this, CtiCdtStateChange obj, Unit unitVar)
        {
            int num;
            var variableTemp1 = @this.code;
            var variableTemp2 = obj.code;
            // (a > b ? 1 : 0) - (a < b ? 1 : 0) gives -1, 0 or 1 without subtracting the values
            // themselves, so large codes cannot overflow. Example: code 7 against code 3 gives 1 -
            // 0 = 1.
            num = ((variableTemp1 > variableTemp2) ? 1 : 0) - ((variableTemp1 < variableTemp2) ? 1 : 0);
            if (num < 0) {
                return num;
            }

            if (num > 0) {
                return num;
            }

            // variableTemp2 is reused here to hold this side's reason, and the reasons are
            // compared only when the codes are equal.
            variableTemp2 = @this.reason;
            var variableTemp22 = obj.reason;
            var num1 = ((variableTemp2 > variableTemp22) ? 1 : 0) - ((variableTemp2 < variableTemp22) ? 1 : 0);
            if (num1 < 0) {
                return num1;
            }

            if (num1 > 0) {
                return num1;
            }

            var sendFlag = @this.shouldSend;
            var otherSendFlag = obj.shouldSend;
            // False sorts before true: false against true gives 0 - 1 = -1.
            var num2 = ((sendFlag) ? 1 : 0) - ((otherSendFlag) ? 1 : 0);
            if (num2 < 0) {
                return num2;
            }

            if (num2 > 0) {
                return num2;
            }

            var rowNumber = @this.rowNumber;
            var otherRowNumber = obj.rowNumber;
            return ((rowNumber > otherRowNumber) ? 1 : 0) - ((rowNumber < otherRowNumber) ? 1 : 0);
        }
    
        /// <summary>
        /// obj is only tested for null, and the fields that get compared are read from objTemp. A
        /// null obj returns 1, so this value ranks after null.
        /// </summary>
        internal static int CompareCtiChangeToObject(CtiCdtStateChange @this, object obj, CtiCdtStateChange objTemp, Unit unitVar)
        {
            if ((CtiCdtStateChange)obj != null) {
                var num1 = @this.code;
                var num2 = objTemp.code;
                var num = ((num1 > num2) ? 1 : 0) - ((num1 < num2) ? 1 : 0);
                if (num < 0) {
                    return num;
                }

                if (num > 0) {
                    return num;
                }

                var num3 = @this.reason;
                var num4 = objTemp.reason;
                num1 = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
                if (num1 < 0) {
                    return num1;
                }

                if (num1 > 0) {
                    return num1;
                }

                var variableTemp2 = @this.shouldSend;
                var variableTemp22 = objTemp.shouldSend;
                num3 = ((variableTemp2) ? 1 : 0) - ((variableTemp22) ? 1 : 0);
                if (num3 < 0) {
                    return num3;
                }

                if (num3 > 0) {
                    return num3;
                }

                var rowNumber = @this.rowNumber;
                var otherRowNumber = objTemp.rowNumber;
                return ((rowNumber > otherRowNumber) ? 1 : 0) - ((rowNumber < otherRowNumber) ? 1 : 0);
            }

            return 1;
        }
    }
}
