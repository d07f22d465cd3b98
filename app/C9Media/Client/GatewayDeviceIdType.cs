using MineTra.Contracts;

namespace C9Media.Client
{
    /// <summary>
    /// Gateway device ids where the code compares them with an AudioDeviceTarget: no device
    /// is AudioDeviceTarget.None.
    /// </summary>
    public static class GatewayDeviceIdType
    {
        public const AudioDeviceTarget D8888_GDI_NONE = AudioDeviceTarget.None;
    }
}
