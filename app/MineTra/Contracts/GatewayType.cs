// Stands in for the gateway kinds that GatewayModule registers its event gateways under and
// EventGatewayFactory resolves them by (the names are the registration keys).
namespace MineTra.Contracts
{
    public enum GatewayType
    {
        Native,
        Rpc
    }
}
