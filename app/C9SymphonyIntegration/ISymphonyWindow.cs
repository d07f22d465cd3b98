// Stands in for the window docking interface that SymphonyWindow implements and the dial pad
// module registers; it holds the members SymphonyWindow defines.
using System;

namespace C9SymphonyIntegration
{
    public interface ISymphonyWindow
    {
        void SetSymphonyParent(IntPtr symphonyHwnd, IntPtr shellHwnd);
        void DetachSymphonyParent(IntPtr shellHwnd);
        IntPtr GetWindowParent(IntPtr hwnd);
        IntPtr GetWindowRoot(IntPtr hwnd);
        void HideWindow(IntPtr hWnd);
        void ShowWindow(IntPtr parentHwnd, IntPtr hwnd, int left, int top, int width, int height, float zoomScale);
        void ActivateWindow(IntPtr hwnd);
    }
}
