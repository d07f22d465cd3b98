/*
 * Declares two P/Invoke entry points into winmm.dll: one sets a wave output volume from a packed
 * 32-bit value, and one plays a sound.
 */
using System;
using System.Runtime.InteropServices;

// ReSharper disable InconsistentNaming

namespace DrameNix.Common.Components.Core
{
    internal static class NativeMethods
    {
        [DllImport("winmm.dll", EntryPoint = "waveOutSetVolume")]
        public static extern int WaveOutSetVolume(
            IntPtr hwo,
            UInt32 dwVolume);

        /// <summary>
        /// SetLastError lets callers read the Win32 error code after a false return.
        /// </summary>
        [DllImport("winmm.dll", SetLastError = true)]
        public static extern bool PlaySound(
            string pszSound,
            IntPtr hmod,
            UInt32 fdwSound);
    }
}
