/*
 * Maps each of the four State values to the ConnectionState member of the same name, either as a
 * static call or through the ToConnectionState extension on State.
 */
using DrariRia.Dto;
using System;

namespace DrameNix.Common.DialPadState
{
    public static class ConnectionStateHelper
    {
        public static ConnectionState ConvertToConnectionState(State state)
        {
            switch (state)
            {
                case State.Free:
                    return ConnectionState.Free;
                case State.Reserved:
                    return ConnectionState.Reserved;
                case State.Active:
                    return ConnectionState.Active;
                case State.Supervised:
                    return ConnectionState.Supervised;
                default:
                    // Any other value, such as an undefined integer cast to State, throws instead
                    // of falling back to a default.
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }

        public static ConnectionState ToConnectionState(this State state)
        {
            return ConvertToConnectionState(state);
        }
    }
}
