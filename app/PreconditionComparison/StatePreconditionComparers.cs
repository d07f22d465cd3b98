// Stands in for StatePreconditionComparers, which no part holds: the rest of the ordering of two
// intercom StatePreconditions once the previous state and the talking flag tie, over the remaining
// flags in their declared order, false before true.
using C9StateMachine;
using Microsoft.FSharp.Core;

namespace PreconditionComparison
{
    internal static class StatePreconditionComparers
    {
        internal static int CompareStatePreconditions(StatePreconditions @this, StatePreconditions obj, Unit unitVar)
        {
            int num = Flag(@this.ChannelFlag, obj.ChannelFlag);
            num = num != 0 ? num : Flag(@this.PeerFlag, obj.PeerFlag);
            num = num != 0 ? num : Flag(@this.OthersFlag, obj.OthersFlag);
            num = num != 0 ? num : Flag(@this.OthersChannelFlag, obj.OthersChannelFlag);
            return num != 0 ? num : Flag(@this.OthersTalkingFlag, obj.OthersTalkingFlag);
        }

        internal static int CompareStatePreconditionsGeneric(StatePreconditions @this, StatePreconditions obj, Unit unitVar)
        {
            return CompareStatePreconditions(@this, obj, unitVar);
        }

        private static int Flag(bool a, bool b)
        {
            return (a ? 1 : 0) - (b ? 1 : 0);
        }
    }
}
