/*
 * Declares one LED state with a required start color and an optional end color and intensity.
 */
using static C9CloudHub.Contracts.CloudHubSettings;

namespace C9CloudHub.Contracts.Elements
{
    public interface ICloudHubLed
    {
        Color StartColor { get; }
        Color? EndColor { get; }
        Intensity? Intensity { get; }
    }
}
