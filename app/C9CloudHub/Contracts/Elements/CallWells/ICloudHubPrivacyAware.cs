/*
 * Declares a read-only flag telling whether the item is private.
 */
namespace C9CloudHub.Contracts.Elements.CallWells
{
    public interface ICloudHubPrivacyAware
    {
        bool IsPrivate { get; }
    }
}
