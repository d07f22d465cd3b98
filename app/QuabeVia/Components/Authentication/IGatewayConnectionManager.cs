// Stands in for IGatewayConnectionManager, which no part holds: the service under which the
// authentication module registers GatewayConnectionManager (built at start; nothing calls it
// through this interface).
namespace QuabeVia.Components.Authentication
{
    public interface IGatewayConnectionManager
    {
    }
}
