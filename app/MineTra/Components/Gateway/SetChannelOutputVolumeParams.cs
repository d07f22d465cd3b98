/*
 * Carries a channel name and volume level for output volume.
 */
namespace MineTra.Components.Gateway
{
    public class SetChannelOutputVolumeParams
    {
        public string Vcname { get; set; }
        public int Volume { get; set; }
    }
}
