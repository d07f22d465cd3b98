/*
 * LED appearance: a start color plus a nullable end color and intensity.
 */
using C9CloudHub.Contracts;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubLed
    {
        CloudHubSettings.Color StartColor { get; }
        CloudHubSettings.Color? EndColor { get; }
        CloudHubSettings.Intensity? Intensity { get; }
    }
}
