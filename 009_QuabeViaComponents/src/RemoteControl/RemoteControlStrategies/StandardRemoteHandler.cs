/*
 * Base for per-call-type remote handlers. The object-typed Start and ReleaseCall overloads cast
 * the button to T and forward it to the typed abstract versions, so callers holding an untyped
 * button reach the subclass.
 */
using System.Runtime.CompilerServices;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Services;

namespace QuabeVia.Components.RemoteControl.RemoteControlStrategies
{
    public abstract class StandardRemoteHandler<T>: IStandardRemoteHandler<T> where T : IDialPadItem
    {
        public abstract void Start(T targetButton, InitiateCall initiateCallRequest, AudioDeviceTarget? targetDevice);
        /// <summary>
        /// A non-null button that is not a T throws InvalidCastException.
        /// </summary>
        public void Start(object targetButton, InitiateCall initiateCallRequest, AudioDeviceTarget? targetDevice) => Start((T)targetButton, initiateCallRequest, targetDevice);
        public abstract void ReleaseCall(T targetButton, ReleaseCall releaseCallRequest);
        public abstract void Reject();
        public abstract CallType CallType { get; }
        
        public void ReleaseCall(object targetButton, ReleaseCall releaseCallRequest) => ReleaseCall((T)targetButton, releaseCallRequest);
    }
}
