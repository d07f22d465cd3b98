/*
 * An abstract base that adapts untyped object buttons to typed handlers by casting to T before
 * forwarding to the abstract overloads.
 */
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common.DialPadState;
using ReleaseCall = DrariRia.Dto.ReleaseCall;
using DrameNix.Common.RemoteControl;

namespace QuabeVia.Components.RemoteControl.RemoteControlStrategies;

public abstract class StandardRemoteHandler<T> : IStandardRemoteHandler<T>
    where T : IDialPadItem
{
    /// <summary>
    /// The (T) cast selects the abstract overload; without it the call would bind back to this
    /// method and recurse. A non-T object throws InvalidCastException.
    /// </summary>
    public void Start(object targetButton, InitiateCall initiateCallRequest, AudioDeviceTarget? targetDevice)
    {
        Start((T)targetButton, initiateCallRequest, targetDevice);
    }

    public void ReleaseCall(object targetButton, ReleaseCall releaseCallRequest)
    {
        ReleaseCall((T)targetButton, releaseCallRequest);
    }

    public abstract void Start(T targetButton, InitiateCall initiateCallRequest, AudioDeviceTarget? targetDevice);
    public abstract void ReleaseCall(T targetButton, ReleaseCall releaseCallRequest);
    public abstract void Reject();
    public abstract CallType CallType { get; }
}
