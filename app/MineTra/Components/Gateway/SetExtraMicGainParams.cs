/*
 * Holds the enable flag, boost amount and device for microphone gain.
 */
namespace MineTra.Components.Gateway
{
    public class SetExtraMicGainParams
    {
        public bool Enable { get; set; }
        public float Boost { get; set; }
        public int Device { get; set; }
    }
}
