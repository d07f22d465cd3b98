// Stands in for the touch support helper, which no part holds: written from its callers
// (TouchSupportShell, TouchSupportPopup, TouchSupportScrollViewer, WebView2Extensions) with
// documented Windows calls.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using C9Logging.Contracts;

namespace DrameNix.Common.Wpf.TouchSupport
{
    internal static class TouchSupportHelper
    {
        /// <summary>
        /// The pointer id is the low word of a pointer message's wParam.
        /// </summary>
        public static int GetPointerId(IntPtr wParam)
        {
            return (int)(wParam.ToInt64() & 0xFFFF);
        }

        public static (bool success, int screenX, int screenY) GetPointerCoordinates(IntPtr wParam, ILogService log = null)
        {
            NativeMethods.POINTER_INFO pointerInfo = default;
            if (!NativeMethods.GetPointerInfo(GetPointerId(wParam), ref pointerInfo))
            {
                log?.Warn($"GetPointerInfo failed with error {Marshal.GetLastWin32Error()}");
                return (false, 0, 0);
            }
            return (true, pointerInfo.ptPixelLocation.X, pointerInfo.ptPixelLocation.Y);
        }

        /// <summary>
        /// An absolute move on the virtual desktop, in the 0..65535 range SendInput takes.
        /// </summary>
        public static NativeMethods.INPUT CreateMouseMoveInputArgument(int screenX, int screenY)
        {
            var left = NativeMethods.GetSystemMetrics(NativeMethods.SM_XVIRTUALSCREEN);
            var top = NativeMethods.GetSystemMetrics(NativeMethods.SM_YVIRTUALSCREEN);
            var width = Math.Max(NativeMethods.GetSystemMetrics(NativeMethods.SM_CXVIRTUALSCREEN) - 1, 1);
            var height = Math.Max(NativeMethods.GetSystemMetrics(NativeMethods.SM_CYVIRTUALSCREEN) - 1, 1);
            return CreateMouseInput((int)((screenX - left) * 65535L / width), (int)((screenY - top) * 65535L / height),
                NativeMethods.MOUSEEVENTF_MOVE | NativeMethods.MOUSEEVENTF_ABSOLUTE | NativeMethods.MOUSEEVENTF_VIRTUALDESK);
        }

        public static NativeMethods.INPUT CreateMouseLeftDownInputArgument()
        {
            return CreateMouseInput(0, 0, NativeMethods.MOUSEEVENTF_LEFTDOWN);
        }

        public static NativeMethods.INPUT CreateMouseLeftUpInputArgument()
        {
            return CreateMouseInput(0, 0, NativeMethods.MOUSEEVENTF_LEFTUP);
        }

        private static NativeMethods.INPUT CreateMouseInput(int dx, int dy, uint flags)
        {
            return new NativeMethods.INPUT
            {
                type = NativeMethods.INPUT_MOUSE,
                mi = new NativeMethods.MOUSEINPUT { dx = dx, dy = dy, dwFlags = flags }
            };
        }

        public static uint SendInputs(params NativeMethods.INPUT[] inputs)
        {
            return NativeMethods.SendInput((uint)inputs.Length, inputs, Marshal.SizeOf<NativeMethods.INPUT>());
        }

        public static bool IsCursorVisible()
        {
            var cursorInfo = new NativeMethods.CURSORINFO { cbSize = Marshal.SizeOf<NativeMethods.CURSORINFO>() };
            return NativeMethods.GetCursorInfo(ref cursorInfo) && (cursorInfo.flags & NativeMethods.CURSOR_SHOWING) != 0;
        }

        /// <summary>
        /// A move from a real mouse (no stylus or touch device) shows a hidden cursor again.
        /// </summary>
        public static bool TryRestoreCursorOnMouseMove(MouseEventArgs e)
        {
            if (e.StylusDevice != null || IsCursorVisible())
            {
                return false;
            }
            NativeMethods.ShowCursor(true);
            return true;
        }

        public static void TryCloseVirtualKeyboard()
        {
            // No part gives more: the virtual keyboard is left to the system.
        }

        public static void AddTabletModeHook(HwndSource source)
        {
            // No part gives more: no tablet-mode handling is made.
        }

        public static void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            // No part gives more: coordinates are read from the system on each pointer message.
        }

        public static void OnTextBoxGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // No part gives more: the virtual keyboard is left to the system.
        }

        public static void OnTextBoxPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // No part gives more: the virtual keyboard is left to the system.
        }

        public static void OnTextBoxUnloaded(object sender, RoutedEventArgs e)
        {
            // No part gives more: the virtual keyboard is left to the system.
        }

        public static void OnWebView2VisibilityDisabled()
        {
            // No part gives more: nothing is held for a hidden WebView2.
        }
    }
}
