/*
 * Hoot connection that adds nothing to ConnectionBase except the composite invoke mode it was
 * created with, fixed for its lifetime.
 */
using MineTra.Contracts;
using C9CallTypes.Composite.Contracts;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public class HootConnection : ConnectionBase
    {
        public HootConnection(IConnectionUnderlying underlying, AudioDeviceTarget device, CompositeInvokeMode mode) :
            base(underlying, device)
        {
            InvokeMode = mode;
        }

        public CompositeInvokeMode InvokeMode { get; }
    }
}
