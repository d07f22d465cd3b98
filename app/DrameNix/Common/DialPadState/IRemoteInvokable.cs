/*
 * Remote invoke contract. The release request is written as DrariRia.Dto.ReleaseCall because this
 * namespace already has its own ReleaseCall delegate.
 */
using DrariRia.Dto;
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState
{
    public interface IRemoteInvokable<in T> where T : struct
    {
        void RemoteInvoke(T invokeMode, string header, AudioDeviceTarget? audioDeviceTarget = null, InitiateCall initiateCallRequest = null, DrariRia.Dto.ReleaseCall releaseCallRequest = null);
    }
}
