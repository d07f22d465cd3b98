/*
 * Reports whether the implementer is currently holding.
 */
namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubHolding
    {
        bool IsHolding { get; }
    }
}
