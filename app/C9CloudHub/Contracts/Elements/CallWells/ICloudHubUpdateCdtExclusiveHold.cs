// Written from its caller (018 CloudHubModeBase.UpdateCdtExclusiveHold); no part holds it.
namespace C9CloudHub.Contracts.Elements.CallWells
{
    /// <summary>
    /// Call well whose state follows the CDT exclusive hold, so it is synced again when that changes.
    /// </summary>
    public interface ICloudHubUpdateCdtExclusiveHold : ICloudHubCallWell
    {
    }
}
