/*
 * Looks up the Windows default audio endpoint for a data flow through NAudio, using the Multimedia
 * role. It can wrap that endpoint in a WindowAudioDeviceAdapter and returns null when the lookup
 * fails.
 */
using DrameNix.Common.Components.Audio;
using NAudio.CoreAudioApi;
using System.Linq;
using System.Runtime.InteropServices;

namespace DrameNix.Common.Components.Core
{
    public class SystemAudioService : ISystemAudioService
    {
        private readonly MMDeviceEnumerator _mmDeviceEnumerator = new MMDeviceEnumerator();

        public MMDevice GetSystemDefaultAudioDevice(DataFlow dataFlow)
        {
            // Can throw COMException, so callers must handle it, as the adapter method below does.
            return _mmDeviceEnumerator.GetDefaultAudioEndpoint(dataFlow, Role.Multimedia);
        }

        public WindowAudioDeviceAdapter GetSystemDefaultAudioDeviceAdapter(DataFlow dataFlow)
        {
            WindowAudioDeviceAdapter adapter = null;
            MMDevice device = null;
            try
            {
                device = GetSystemDefaultAudioDevice(dataFlow);
            }
            catch (COMException)
            {
            }
            if (device != null)
            {
                // The text after the last dot of the device id is upper-cased, so "x.y" becomes
                // "Y".
                adapter = new WindowAudioDeviceAdapter(device.FriendlyName, device.ID.Split('.').Last().ToUpper(), true);
            }
            return adapter;
        }
    }
}
