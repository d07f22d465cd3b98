/*
 * Turns remote-control start and release commands for a shout-down button into RemoteInvoke calls.
 * Start uses mode Start with the target device, release uses mode Stop, both pass an empty string,
 * and Reject does nothing.
 */
using C9CallTypes.Composite.Contracts;
using C9CallTypes.ShoutDown.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrariRia.Dto;
using ReleaseCall = DrariRia.Dto.ReleaseCall;
using QuabeVia.Components.RemoteControl.RemoteControlStrategies;
using DrameNix.Common;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.DialBoard.Button;

namespace C9CallTypes.ShoutDown.RemoteControl;

public class ShoutDownRemoteHandler : StandardRemoteHandler<ShoutDownViewModel>
{
    public override CallType CallType => CallType.ShoutDown;

    public override void Start(ShoutDownViewModel targetButton, InitiateCall initiateCallRequest, AudioDeviceTarget? targetDevice)
    {
        // A null button is ignored, so the command has no effect and raises no error.
        targetButton?.RemoteInvoke(CompositeInvokeMode.Start, string.Empty, targetDevice, initiateCallRequest: initiateCallRequest);
    }

    public override void ReleaseCall(ShoutDownViewModel targetButton, ReleaseCall releaseCallRequest)
    {
        targetButton?.RemoteInvoke(CompositeInvokeMode.Stop, string.Empty, releaseCallRequest: releaseCallRequest);
    }

    public override void Reject()
    {
    }
} 
