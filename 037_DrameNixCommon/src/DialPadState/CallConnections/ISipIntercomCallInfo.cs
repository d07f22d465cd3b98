using MineTra.Contracts;
using DrameNix.Common.DynamicIntercom;

namespace DrameNix.Common.DialPadState.CallConnections
{
    /// <summary>
    /// A SIP intercom call; RollOver returns a bool, and DeviceTarget is settable.
    /// </summary>
    public interface ISipIntercomCallInfo : IConnectionUnderlying, IIdSpecific, ICallType
    {
        string RequestId { get; }
        IDynamicIntercomUser Farend { get; }
        bool RollOver();
        SipIntercomRoom TargetSipIntercomRoom { get; }
        object TargetSpeedDial { get; }
        AudioDeviceTarget DeviceTarget { get; set; }
    }
}
