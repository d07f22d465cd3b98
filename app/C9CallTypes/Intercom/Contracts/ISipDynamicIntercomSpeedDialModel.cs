// Stands in for the SIP dynamic intercom speed dial contract: the members SipDynamicIntercomSpeedDialModel implements and its callers use.
using C9CallTypes.Intercom.Contracts.Connection;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using DrameNix.Common.DialPadState;

namespace C9CallTypes.Intercom.Contracts
{
    public interface ISipDynamicIntercomSpeedDialModel : IDialPadItem, IInvokable<IntercomInvokeMode>
    {
        IDynamicIntercomUser User { get; }

        ISipDynamicIntercomViewModel Linked { get; }

        bool IsRequesting { get; set; }

        ISipIntercomCallInfo Request { get; set; }

        void Link(ISipDynamicIntercomViewModel sipIntercomViewModel);

        void UnLink();
    }
}
