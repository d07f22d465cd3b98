/*
 * Returns the Windows default audio device for an NAudio DataFlow, either as an MMDevice or as an
 * adapter.
 */
using DrameNix.Common.Components.Audio;
using NAudio.CoreAudioApi;

namespace DrameNix.Common.Components.Core
{
    public interface ISystemAudioService
    {
        MMDevice GetSystemDefaultAudioDevice(DataFlow dataFlow);

        WindowAudioDeviceAdapter GetSystemDefaultAudioDeviceAdapter(DataFlow dataFlow);
    }
}
