// Stands in for the SIP dynamic intercom confirmation window contract that SipDynamicIntercomConfirmationView implements.
namespace QuabeVia.Components.Community.ConnectionInvite;

public interface ISipDynamicIntercomConfirmationView
{
}
