/*
 * Finds the system default audio endpoint for a data flow through NAudio's Core Audio enumerator
 * and wraps it in a WindowAudioDeviceAdapter. The adapter method returns null instead of throwing
 * when the lookup raises a COM error.
 */
using System.Linq;
using System.Runtime.InteropServices;
using DrameNix.Common.Components.Audio;
using NAudio.CoreAudioApi;

namespace DrameNix.Common.Components.Core
{
    public class SystemAudioService : ISystemAudioService
    {
        private readonly MMDeviceEnumerator _mmDeviceEnumerator = new MMDeviceEnumerator();

        public MMDevice GetSystemDefaultAudioDevice(DataFlow dataFlow)
        {
            // Always asks for the Multimedia role, so the default device chosen for other roles is
            // not considered.
            return _mmDeviceEnumerator.GetDefaultAudioEndpoint(dataFlow, Role.Multimedia);
        }

        public WindowAudioDeviceAdapter GetSystemDefaultAudioDeviceAdapter(DataFlow dataFlow)
        {
            WindowAudioDeviceAdapter device = null;

            MMDevice mmDevice = null;
            try
            {
                mmDevice = GetSystemDefaultAudioDevice(dataFlow);
            }
            catch (COMException)
            {
            }
            if (mmDevice != null)
            {
                // The id is the last dot-separated segment of the endpoint ID, upper-cased: an ID
                // ending in ".{ab12}" yields "{AB12}".
                device =
                    new WindowAudioDeviceAdapter(mmDevice.FriendlyName, mmDevice.ID.Split('.').Last().ToUpper(), true);
            }

            return device;
        }
    }
}
