/*
 * SIP intercom call data viewed as a connection underlying: request id, far-end user, target room,
 * untyped speed dial, settable device target, and a RollOver that returns a bool.
 */
using MineTra.Contracts;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using DrameNix.Common.DialPadState;

namespace C9CallTypes.Intercom.Contracts.Connection
{
    public interface ISipIntercomCallInfo : IConnectionUnderlying, IIdSpecific, ICallType
    {
        string RequestId { get; }
        IDynamicIntercomUser Farend { get; }
        bool RollOver();
        ISipIntercomRoom TargetSipIntercomRoom { get; }
        object TargetSpeedDial { get; }
        AudioDeviceTarget DeviceTarget { get; set; }
    }
}
