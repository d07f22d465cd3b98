/*
 * Holds a volume level, target device, and whether hardware volume applies.
 */
namespace MineTra.Components.Gateway
{
    public class SetVolumeParams
    {
        public int Level { get; set; }
        public int Device { get; set; }
        public bool UseHardwareVolume { get; set; }
    }
}
