/*
 * Auto-signal applies only to a gateway whose ring-down line is currently offline or idle.
 */
using C9StateMachine;
using System;

namespace QuabeVia.Converter
{
    public static class RingdownAutoSignalMultiConverter
    {
        public static bool AutoSignalEnabled(RingDownState state, bool isGateway)
        {
            return isGateway && (state.IsOffline || state.IsIdle);
        }
    }
}
