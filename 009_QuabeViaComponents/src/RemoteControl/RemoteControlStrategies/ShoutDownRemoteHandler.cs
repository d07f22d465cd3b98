/*
 * Forwards remote start and release requests for shout-down buttons to the button's own
 * RemoteInvoke, in Start and End mode respectively, with an empty string argument; a null button
 * is ignored.
 */
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.DialBoard.Button;
using C9CallTypes.Composite.Contracts;

namespace QuabeVia.Components.RemoteControl.RemoteControlStrategies
{
    public class ShoutDownRemoteHandler : StandardRemoteHandler<ShoutDownViewModel>
    {
        public override CallType CallType => CallType.ShoutDown;

        public override void Start(ShoutDownViewModel targetButton, InitiateCall initiateCallRequest, AudioDeviceTarget? targetDevice)
        {
            // The target device is passed only on start; release leaves that parameter at its
            // default.
            targetButton?.RemoteInvoke(CompositeInvokeMode.Start, string.Empty, targetDevice, initiateCallRequest);
        }

        public override void ReleaseCall(ShoutDownViewModel targetButton, ReleaseCall releaseCallRequest)
        {
            targetButton?.RemoteInvoke(CompositeInvokeMode.End, string.Empty, requestMessage: releaseCallRequest);
        }
        
        public override void Reject()
        {
        }
    }
}
