/*
 * Diagnostic press taking an optional connect flag and device; null means neither is given.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState
{
    public interface IDiagnosticProcessorButtonPressAware
    {
        void DiagnosticProcessorInvoke(bool? connect = null, AudioDeviceTarget? device = null);
    }
}
