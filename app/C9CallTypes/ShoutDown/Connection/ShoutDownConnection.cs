/*
 * A shout-down child connection that keeps the composite invoke mode it was created with and adds
 * it to the base log text. When the two-argument constructor is used, InvokeMode keeps its default
 * value.
 */
using C9CallTypes.Composite.Contracts;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.ShoutDown.Contracts;

namespace C9CallTypes.ShoutDown.Connection;

public class ShoutDownConnection : ChildConnectionBase, IShoutDownConnection
{
    public ShoutDownConnection(IConnectionUnderlying underlying, AudioDeviceTarget device) : base(underlying, device)
    {
    }
    
    public ShoutDownConnection(IConnectionUnderlying underlying, AudioDeviceTarget device, CompositeInvokeMode mode) : base(underlying, device)
    {
        InvokeMode = mode;
    }

    public CompositeInvokeMode InvokeMode { get; }

    public override string GenerateLog(string identifier)
    {
        // The base log text comes first, followed by ", Invoke Mode: " and the mode name, for
        // example "…, Invoke Mode: Start".
        return $"{base.GenerateLog(identifier)}, Invoke Mode: {InvokeMode}";
    }
}
