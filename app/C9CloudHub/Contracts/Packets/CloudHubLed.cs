using C9CloudHub.Contracts.Elements;
using static C9CloudHub.Contracts.CloudHubSettings;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// One LED setting: a steady colour, or a blink between two colours, at an optional intensity.
    /// </summary>
    public class CloudHubLed : ICloudHubLed
    {
        public CloudHubLed(Color startColor, Color? endColor = null, Intensity? intensity = null)
        {
            StartColor = startColor;
            EndColor = endColor;
            Intensity = intensity;
        }

        public Color StartColor { get; }
        public Color? EndColor { get; }
        public Intensity? Intensity { get; }
    }
}
