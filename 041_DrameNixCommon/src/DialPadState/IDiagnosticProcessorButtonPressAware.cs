/*
 * Diagnostic invoke entry whose connect flag and device target both default to null.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState
{
    public interface IDiagnosticProcessorButtonPressAware
    {
        void DiagnosticProcessorInvoke(bool? connect = null, AudioDeviceTarget? device = null);
    }
}
