/*
 * Declares a read-only flag telling whether the item is holding.
 */
namespace C9CloudHub.Contracts.Elements.CallWells
{
    public interface ICloudHubHolding
    {
        bool IsHolding { get; }
    }
}
