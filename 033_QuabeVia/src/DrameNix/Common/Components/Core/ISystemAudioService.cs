/*
 * Looks up the system default NAudio device for a data flow, either raw or wrapped in an adapter.
 */
using NAudio.CoreAudioApi;

namespace DrameNix.Common.Components.Core
{
    public interface ISystemAudioService
    {
        MMDevice GetSystemDefaultAudioDevice(DataFlow dataFlow);
        DrameNix.Common.Components.Audio.WindowAudioDeviceAdapter GetSystemDefaultAudioDeviceAdapter(DataFlow dataFlow);
    }
}
