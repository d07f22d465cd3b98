/*
 * Reports whether the implementer is muted.
 */
namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubMuteable
    {
        bool IsMuted { get; }
    }
}
