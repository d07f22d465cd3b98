// Stands in for the DrameNix.Common.RemoteControl standard handler interface, which no part holds;
// written from StandardRemoteHandler in QuabeVia/Components/RemoteControl, which implements it, and
// from the remote control service and the CTI message handlers, which call it.
using MineTra.Contracts;
using DrariRia.Dto;

namespace DrameNix.Common.RemoteControl
{
    /// <summary>
    /// Starts and releases remote calls on the buttons of one call type; the button comes untyped.
    /// </summary>
    public interface IStandardRemoteHandler : IRemoteControlHandler
    {
        CallType CallType { get; }

        void Start(object targetButton, InitiateCall initiateCallRequest, AudioDeviceTarget? targetDevice = null);

        void ReleaseCall(object targetButton, ReleaseCall releaseCallRequest);
    }
}
