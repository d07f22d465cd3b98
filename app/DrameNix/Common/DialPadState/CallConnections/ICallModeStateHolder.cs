/*
 * Exposes a read-write CallUiStates value plus the holder's extension number.
 */
using DrameNix.Common.Pbx.Models;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public interface ICallModeStateHolder
    {
        CallUiStates CallState { get; set; }
        string GetExtensionNumber();
    }
}
