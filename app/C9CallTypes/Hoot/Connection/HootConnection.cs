/*
 * Hoot connection whose base class receives the underlying connection and audio device; this type
 * adds only a read-only CompositeInvokeMode that is set once in the constructor.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.Hoot.Contracts;
using MineTra.Contracts;

namespace C9CallTypes.Hoot.Connection
{
    public class HootConnection : ConnectionBase, IHootConnection
    {
        public CompositeInvokeMode InvokeMode { get; }

        public HootConnection(IConnectionUnderlying underlying, AudioDeviceTarget device,
            CompositeInvokeMode mode) : base(underlying, device)
        {
            InvokeMode = mode;
        }
    }
}
