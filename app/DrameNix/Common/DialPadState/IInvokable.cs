/*
 * Invokes by a struct mode and source, with the device target optional.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState
{
    public interface IInvokable<in T> where T : struct
    {
        void Invoke(T invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null);
    }
}
