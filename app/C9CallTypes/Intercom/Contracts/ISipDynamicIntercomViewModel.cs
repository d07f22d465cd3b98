// Stands in for the SIP dynamic intercom button contract: the members SipDynamicIntercomViewModel implements and its callers use.
namespace C9CallTypes.Intercom.Contracts
{
    public interface ISipDynamicIntercomViewModel : IIntercomViewModelBase
    {
        bool Linked { get; }

        ISipDynamicIntercomSpeedDialModel SpeedDial { get; }

        void Link(ISipDynamicIntercomSpeedDialModel speedDial);

        void UnLink();
    }
}
