/*
 * Reports whether the implementer is private.
 */
namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubPrivacyAware
    {
        bool IsPrivate { get; }
    }
}
