/*
 * Binds two winmm.dll functions through P/Invoke: waveOutSetVolume for wave output volume, and
 * PlaySound.
 */
using System;
using System.Runtime.InteropServices;

namespace DrameNix.Common.Components.Core
{
    static class NativeMethods
    {
        [DllImport("winmm.dll", EntryPoint = "waveOutSetVolume")]
        public static extern int WaveOutSetVolume(IntPtr hwo, uint dwVolume);

        /// <summary>
        /// Because SetLastError is true, Marshal.GetLastWin32Error can read the failure code after
        /// PlaySound returns false.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "PlaySound", SetLastError = true)]
        public static extern bool PlaySound(string pszSound, IntPtr hmod, uint fdwSound);
    }
}
