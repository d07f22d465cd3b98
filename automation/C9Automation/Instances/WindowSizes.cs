/*
 * Reads monitor geometry through Win32 calls for the monitor nearest the console window.
 * GetDesktopSize returns that monitor's work area in physical pixels. GetMinimumTraderWindowSize
 * scales a fixed base size by the same monitor's DPI.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace C9Automation.Instances
{
    public class WindowSizes
    {
        /// <summary>
        /// MONITOR_DEFAULTTONEAREST: falls back to the nearest monitor when the window lies on
        /// none.
        /// </summary>
        private const uint MonitorDefaultToNearest = 2;
        /// <summary>
        /// MDT_EFFECTIVE_DPI selector for GetDpiForMonitor.
        /// </summary>
        private const uint EffectiveDpi = 0;

        public static Size GetDesktopSize()
        {
            // Marks the process DPI-aware, so the rectangles below are in physical pixels rather
            // than scaled values.
            SetProcessDPIAware();
            var currentMonitor = MonitorFromWindow(GetConsoleWindow(), MonitorDefaultToNearest);
            var monInfo = new MonitorInfo();
            // GetMonitorInfo requires cbSize to hold the struct size before the call.
            monInfo.cbSize = Marshal.SizeOf(monInfo);
            GetMonitorInfo(currentMonitor, ref monInfo);

            // rcWork excludes the taskbar, so a 1920x1080 monitor with a 40-pixel bottom taskbar
            // gives 1920x1040.
            int w = monInfo.rcWork.Right - monInfo.rcWork.Left;
            int h = monInfo.rcWork.Bottom - monInfo.rcWork.Top;

            return new Size(w, h);

        }

        public static Size GetMinimumTraderWindowSize()
        {
            var currentMonitor = MonitorFromWindow(GetConsoleWindow(), MonitorDefaultToNearest);
            GetDpiForMonitor(currentMonitor, EffectiveDpi, out var dpiX, out var dpiY);
            // 96 DPI means a scale of 1.0. At 144 DPI both scales are 1.5, which gives 1336 by
            // 1239 after truncation.
            var scaleX = (double)dpiX / 96;
            var scaleY = (double)dpiY / 96;

            return new Size((int)(891.0 * scaleX), (int)(826.0 * scaleY));
        }

        /// <summary>
        /// The field order matches the Win32 MONITORINFO layout, which sequential layout preserves
        /// for marshalling.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct MonitorInfo
        {
            public int cbSize;
            public Rect rcMonitor;
            public Rect rcWork;
            public int dwFlags;
        }

        public struct Rect
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll")]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MonitorInfo lpMi);

        [DllImport("shcore.dll")]
        private static extern IntPtr GetDpiForMonitor([In] IntPtr hMonitor, [In] uint dpiType, out uint dpiX, out uint dpiY);

        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr windowHandle, out Rect windowRect);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hWnd, uint dwFlags);
    }
}
