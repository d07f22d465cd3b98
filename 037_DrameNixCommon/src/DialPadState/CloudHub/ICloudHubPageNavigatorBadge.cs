/*
 * Navigator with a settable badge string; Constants sets BADGE_MAX_CHARS to 4.
 */
namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubPageNavigatorBadge : ICloudHubPageNavigator
    {
        string Badge { get; set; }
    }
}
