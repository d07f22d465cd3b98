/*
 * Declares a read-only flag telling whether the item is muted.
 */
namespace C9CloudHub.Contracts.Elements.CallWells
{
    public interface ICloudHubMuteable
    {
        bool IsMuted { get; }
    }
}
