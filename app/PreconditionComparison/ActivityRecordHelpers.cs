// Stands in for ActivityRecordHelpers, which no part holds: the rest of the ordering, equality and
// hashing of DfaActivityRecord, over its fields in their declared order (strings ordinal). The
// ordering helpers take the call event's result n, as CdtStateComparer.CompareStateChange does.
using C9StateMachine;
using Microsoft.FSharp.Core;

namespace PreconditionComparison
{
    internal static class ActivityRecordHelpers
    {
        internal static int CompareRemainingFields(DfaActivityRecord @this, DfaActivityRecord obj, int n, Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }
            int num = string.CompareOrdinal(@this.fileNameValue, obj.fileNameValue);
            num = num != 0 ? num : string.CompareOrdinal(@this.ucIdValue, obj.ucIdValue);
            num = num != 0 ? num : string.CompareOrdinal(@this.timestampValue, obj.timestampValue);
            num = num != 0 ? num : string.CompareOrdinal(@this.farEndContactValue, obj.farEndContactValue);
            num = num != 0 ? num : string.CompareOrdinal(@this.connectedNumberValue, obj.connectedNumberValue);
            num = num != 0 ? num : (@this.isFavoriteValue ? 1 : 0) - (obj.isFavoriteValue ? 1 : 0);
            num = num != 0 ? num : string.CompareOrdinal(@this.contactNumberValue, obj.contactNumberValue);
            num = num != 0 ? num : string.CompareOrdinal(@this.myNumberValue, obj.myNumberValue);
            return num != 0 ? num : @this.extLineValue.CompareTo(obj.extLineValue);
        }

        internal static int CompareRemainingFieldsWithComparer(DfaActivityRecord @this, DfaActivityRecord obj, int n, Unit unitVar)
        {
            return CompareRemainingFields(@this, obj, n, unitVar);
        }

        /// <summary>
        /// Every field after the call reference and the call event, which the caller has checked.
        /// </summary>
        internal static bool EqualsRemainingFieldsWithComparer(DfaActivityRecord @this, DfaActivityRecord obj, Unit unitVar)
        {
            return @this.fileNameValue == obj.fileNameValue && @this.ucIdValue == obj.ucIdValue
                && @this.timestampValue == obj.timestampValue && @this.farEndContactValue == obj.farEndContactValue
                && @this.connectedNumberValue == obj.connectedNumberValue && @this.isFavoriteValue == obj.isFavoriteValue
                && @this.contactNumberValue == obj.contactNumberValue && @this.myNumberValue == obj.myNumberValue
                && @this.extLineValue == obj.extLineValue;
        }

        /// <summary>
        /// Every field after the call reference, which the caller has checked.
        /// </summary>
        internal static bool EqualsRemainingFields(DfaActivityRecord @this, DfaActivityRecord obj, Unit unitVar)
        {
            return @this.callEventValue == obj.callEventValue && EqualsRemainingFieldsWithComparer(@this, obj, unitVar);
        }

        internal static int HashFields(DfaActivityRecord @this, Unit unitVar)
        {
            int num = @this.extLineValue;
            foreach (object field in new object[] { @this.myNumberValue, @this.contactNumberValue, @this.isFavoriteValue, @this.connectedNumberValue, @this.farEndContactValue, @this.timestampValue, @this.ucIdValue, @this.fileNameValue, @this.callEventValue, @this.callReferenceValue })
            {
                num = -1640531527 + ((field?.GetHashCode() ?? 0) + ((num << 6) + (num >> 2)));
            }
            return num;
        }
    }
}
