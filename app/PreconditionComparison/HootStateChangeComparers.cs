// Stands in for HootStateChangeComparers, which no part holds: the rest of the ordering of two
// NonMultiCastHootStateChange values once state and actions tie, over the remaining fields in
// their declared order (strings ordinal, as DfaActivityRecord compares its strings).
using C9StateMachine;
using Microsoft.FSharp.Core;

namespace PreconditionComparison
{
    internal static class HootStateChangeComparers
    {
        internal static int CompareHootStateChange(NonMultiCastHootStateChange @this, NonMultiCastHootStateChange obj, Unit unitVar)
        {
            int num = string.CompareOrdinal(@this.crType1Value, obj.crType1Value);
            num = num != 0 ? num : string.CompareOrdinal(@this.crEvent1Value, obj.crEvent1Value);
            num = num != 0 ? num : string.CompareOrdinal(@this.crType2Value, obj.crType2Value);
            num = num != 0 ? num : string.CompareOrdinal(@this.crEvent2Value, obj.crEvent2Value);
            return num != 0 ? num : @this.rowIdValue.CompareTo(obj.rowIdValue);
        }

        internal static int CompareHootStateChangeGeneric(NonMultiCastHootStateChange @this, NonMultiCastHootStateChange obj, Unit unitVar)
        {
            return CompareHootStateChange(@this, obj, unitVar);
        }
    }
}
