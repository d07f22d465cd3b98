/*
 * Result of an instant message send, where 0 means success and 1 means failure.
 */
namespace MineTra.Contracts.Gateway.Models
{
    public enum InstantMessageStatus
    {
        Ok = 0,
        Failed = 1
    }
}
