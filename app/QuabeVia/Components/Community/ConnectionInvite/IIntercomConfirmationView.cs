// Stands in for the intercom confirmation window contract: IntercomConfirmationView implements it and the community module registers the view under it.
namespace QuabeVia.Components.Community.ConnectionInvite;

public interface IIntercomConfirmationView
{
}
