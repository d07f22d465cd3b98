/*
 * Reads and sets the master volume of the Windows default playback device and reports volume
 * changes through VolumeChanged as a value from 0 to 100. The OS caption from WMI picks the path
 * in SetVolume: a caption containing Windows XP uses the waveOut API, and every other caption uses
 * the Core Audio endpoint volume. GetVolume and the notifications use the device captured in the
 * constructor. Setting volume on the endpoint path looks up the current default device each time.
 * Dispose removes the notification handler.
 */
using NAudio.CoreAudioApi;
using System;
using System.Management;

namespace DrameNix.Common.Components.Core
{
    /// <summary>
    /// Substrings matched with Contains against the WMI caption, not exact names.
    /// </summary>
    public static class MsWindowsFriendlyNames
    {
        public static string WindowsXp => "Windows XP";

        public static string WindowsVista => "Windows Vista";

        public static string Windows7 => "Windows 7";

        public static string Windows8 => "Windows 8";
    }

    public class SystemVolumeChanger : ISystemVolumeChanger
    {
        private readonly SystemAudioService _systemAudioService;

        private readonly MMDeviceEnumerator _mmDeviceEnumerator = new MMDeviceEnumerator();

        private readonly MMDevice _mmDevice;

        public Action<int> VolumeChanged { get; set; }

        public SystemVolumeChanger(SystemAudioService systemAudioService)
        {
            _systemAudioService = systemAudioService;
            // Any failure here is swallowed and leaves _mmDevice null. No notifications then
            // arrive, and GetVolume, which reads _mmDevice, has no device to use.
            try
            {
                _mmDevice = _systemAudioService.GetSystemDefaultAudioDevice(DataFlow.Render);
                _mmDevice.AudioEndpointVolume.OnVolumeNotification += OnVolumeNotification;
            }
            catch (Exception)
            {
                // ignore
            }
        }

        private void OnVolumeNotification(AudioVolumeNotificationData data)
        {
            // The scalar from 0.0 to 1.0 is scaled and truncated, so 0.756 reports 75.
            VolumeChanged?.Invoke((int)(_mmDevice.AudioEndpointVolume.MasterVolumeLevelScalar * 100));
        }

        public void SetVolume(int value)
        {
            // Clamps to 0..100 first, so -5 becomes 0 and 150 becomes 100.
            if (value < 0)
            {
                value = 0;
            }

            if (value > 100)
            {
                value = 100;
            }

            var osFriendlyName = GetOsFriendlyName();

            // XP is checked first. The Vista, 7 and 8 branch and the default branch call the same
            // method, so any caption that does not name XP ends up on the endpoint path.
            if (osFriendlyName.Contains(MsWindowsFriendlyNames.WindowsXp))
            {
                SetVolumeForWIndowsXp(value);
            }
            else if (osFriendlyName.Contains(MsWindowsFriendlyNames.WindowsVista) || osFriendlyName.Contains(MsWindowsFriendlyNames.Windows7) || osFriendlyName.Contains(MsWindowsFriendlyNames.Windows8))
            {
                SetVolumeForWIndowsVista78(value);
            }
            // Default
            else
            {
                SetVolumeForWIndowsVista78(value);
            }

        }

        public int GetVolume()
        {
            int result;

            result = (int)(_mmDevice.AudioEndpointVolume.MasterVolumeLevelScalar * 100);

            return result;
        }


        private static void SetVolumeForWIndowsVista78(int value)
        {
            try
            {
                // A fresh enumerator fetches the current default render device, so the change goes
                // to whichever device is default now, which may not be _mmDevice; failures are
                // ignored.
                var enumerator = new MMDeviceEnumerator();
                var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
                device.AudioEndpointVolume.MasterVolumeLevelScalar = value / 100f;
            }
            catch (Exception)
            {
                // ignore
            }
        }

        private static void SetVolumeForWIndowsXp(int value)
        {
            try
            {
                // Scales 0..100 to 0..65535: 50 gives 32767 (0x7FFF). The mask keeps 16 bits and
                // the shift copies the level into the high word, giving 0x7FFF7FFF, so both
                // channels of waveOutSetVolume get the same level.
                var vol = (uint)(65535 * (value / 100.0)) & 0xFFFF;
                var volAll = vol | (vol << 16);
                NativeMethods.WaveOutSetVolume(IntPtr.Zero, volAll);
            }
            catch (Exception)
            {
                // ignore
            }
        }

        private static string GetOsFriendlyName()
        {
            string result = string.Empty;
            var searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
            // Only the first result's Caption is used. With no results the name stays empty,
            // matches none of the checks and takes the default path.
            foreach (var os in searcher.Get())
            {
                result = os["Caption"].ToString();
                break;
            }
            return result;
        }

        public void Dispose()
        {
            // Unsubscribes only when the constructor obtained a device.
            if(_mmDevice?.AudioEndpointVolume!=null)
                _mmDevice.AudioEndpointVolume.OnVolumeNotification -= OnVolumeNotification;
        }
    }
}
