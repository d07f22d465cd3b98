/*
 * Invokes by a struct mode, with only an optional audio device target.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState
{
    public interface ISymphonyRemoteInvokable<in T> where T : struct
    {
        void SymphonyInvoke(T invokeMode, AudioDeviceTarget? audioDeviceTarget = null);
    }
}
