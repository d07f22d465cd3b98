/*
 * Jitter capacity levels 1 to 5, matching the levels IEventGateway.SetJitterCapacity documents.
 */
namespace MineTra.Contracts.Gateway.Models
{
    public enum C9JitterCapacity
    {
        Min=1,
        Low=2,
        Medium=3,
        Default=4,
        High=5
    }
}
