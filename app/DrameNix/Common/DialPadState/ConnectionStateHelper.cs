/*
 * Maps each State value to the ConnectionState of the same name, one for one, and any other value
 * throws ArgumentOutOfRangeException carrying that value. The extension method gives the same
 * result as state.ToConnectionState().
 */
using System;
using DrariRia.Dto;

namespace DrameNix.Common.DialPadState
{
    public static class ConnectionStateHelper
    {
        public static ConnectionState ConvertToConnectionState(State state)
        {
            switch (state)
            {
                case State.NotRequested:
                    return ConnectionState.NotRequested;
                case State.Pending:
                    return ConnectionState.Pending;
                case State.Approved:
                    return ConnectionState.Approved;
                case State.Denied:
                    return ConnectionState.Denied;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }

        public static ConnectionState ToConnectionState(this State state)
        {
            return ConvertToConnectionState(state);
        }
    }
}
