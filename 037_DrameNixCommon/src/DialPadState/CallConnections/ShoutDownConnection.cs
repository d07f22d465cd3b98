/*
 * Shout-down connection that sits as a child under a parent connection and appends its composite
 * invoke mode to the base log line.
 */
using MineTra.Contracts;
using C9CallTypes.Composite.Contracts;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public class ShoutDownConnection : ChildConnectionBase
    {
        /// <summary>
        /// Leaves InvokeMode at its default value, which then appears in the log.
        /// </summary>
        public ShoutDownConnection(IConnectionUnderlying underlying, AudioDeviceTarget device) 
            : base(underlying, device)
        {
        }

        public ShoutDownConnection(IConnectionUnderlying underlying, AudioDeviceTarget device, CompositeInvokeMode mode) :
            base(underlying, device)
        {
            InvokeMode = mode;
        }

       
        public CompositeInvokeMode InvokeMode { get; }

        public override string GenerateLog(string identifier)
        {
            return $"{base.GenerateLog(identifier)}, Invoke Mode: {InvokeMode}";
        }
    }
}
