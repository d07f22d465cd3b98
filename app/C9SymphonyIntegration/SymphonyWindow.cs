/*
 * Wraps user32 calls that embed a shell window in the Symphony window, detach it, find ancestors,
 * and hide, show or activate windows. Styles are edited through GWL_STYLE (-16), and ShowWindow
 * converts logical coordinates to device pixels using the parent's DPI and a zoom factor.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using C9Logging.Contracts;
using DrameNix.Common.Components.Logging;

namespace C9SymphonyIntegration;

internal class SymphonyWindow : ISymphonyWindow
{
	private delegate bool EnumWindowProc([In] IntPtr hwnd, [In] IntPtr lParam);

	[DllImport("user32.dll")]
	private static extern IntPtr SetParent([In] IntPtr hWndChild, [In][Optional] IntPtr hWndNewParent);

	[DllImport("user32.dll")]
	private static extern IntPtr GetAncestor([In] IntPtr hWnd, [In] uint uCmd);

	[DllImport("user32.dll")]
	private static extern IntPtr SetWindowPos([In] IntPtr hWnd, [In][Optional] IntPtr hWndInsertAfter, [In] int X, [In] int Y, [In] int cx, [In] int cy, [In] uint uFlags);

	[DllImport("user32.dll")]
	private static extern bool EnumChildWindows([In][Optional] IntPtr hWndParent, [In] EnumWindowProc lpEnumFunc, [In] IntPtr lParam);

	[DllImport("user32.dll")]
	private static extern int GetClassNameA([In] IntPtr hWnd, [Out] StringBuilder lpClassName, [In] int nMaxCount);

	[DllImport("user32.dll")]
	private static extern IntPtr GetWindowLongPtr([In] IntPtr hWnd, [In] int nIndex);

	[DllImport("user32.dll")]
	private static extern IntPtr SetWindowLongPtr([In] IntPtr hWnd, [In] int nIndex, [In] IntPtr dwNewLong);

	[DllImport("user32.dll")]
	private static extern IntPtr GetDpiForWindow([In] IntPtr hWnd);

	[DllImport("user32.dll")]
	private static extern bool SetForegroundWindow([In] IntPtr hWnd);

	[DllImport("user32.dll")]
	private static extern int EnableWindow([In] IntPtr hWnd, [In] int bEnable);

	public void SetSymphonyParent(IntPtr symphonyHwnd, IntPtr shellHwnd)
	{
		LogService.Instance.Info($"Setting window parent to: {symphonyHwnd}");
		IntPtr shellStyle = GetWindowLongPtr(shellHwnd, -16);
		// Sets WS_CHILD and masks to the low 31 bits, dropping WS_POPUP, so the shell becomes a
		// child window.
		long newShellStyle = (shellStyle.ToInt64() | 0x40000000) & 0x7FFFFFFF;
		SetWindowLongPtr(shellHwnd, -16, new IntPtr(newShellStyle));
		SetParent(shellHwnd, symphonyHwnd);
		// Gives each child of class Intermediate D3D Window WS_CLIPSIBLINGS if missing; returning
		// true keeps enumeration going.
		EnumChildWindows(symphonyHwnd, delegate(IntPtr childHwnd, IntPtr lparam)
		{
			StringBuilder stringBuilder = new StringBuilder(256);
			if (GetClassNameA(childHwnd, stringBuilder, stringBuilder.Capacity) > 0 && stringBuilder.ToString() == "Intermediate D3D Window")
			{
				IntPtr childStyle = GetWindowLongPtr(childHwnd, -16);
				if ((childStyle.ToInt64() & 0x4000000) == 0L)
				{
					LogService.Instance.Info("Updating window style of " + stringBuilder);
					long newChildStyle = childStyle.ToInt64() | 0x4000000;
					SetWindowLongPtr(childHwnd, -16, new IntPtr(newChildStyle));
				}
			}
			return true;
		}, new IntPtr(0));
		IntPtr parentStyle = GetWindowLongPtr(symphonyHwnd, -16);
		// Adds WS_CLIPCHILDREN to the Symphony window when absent, so it does not paint over its
		// embedded children.
		if ((parentStyle.ToInt64() & 0x2000000) == 0L)
		{
			LogService.Instance.Info("Updating window style of parent");
			long newParentStyle = parentStyle.ToInt64() | 0x2000000;
			SetWindowLongPtr(symphonyHwnd, -16, new IntPtr(newParentStyle));
		}
	}

	public void DetachSymphonyParent(IntPtr shellHwnd)
	{
		IntPtr shellStyle = GetWindowLongPtr(shellHwnd, -16);
		// Reverses the attach: WS_POPUP is set and -1073741825, the complement of WS_CHILD, clears
		// the child bit before a zero handle removes the parent.
		long newShellStyle = (shellStyle.ToInt64() | 0x80000000L) & -1073741825;
		SetWindowLongPtr(shellHwnd, -16, new IntPtr(newShellStyle));
		SetParent(shellHwnd, new IntPtr(0));
	}

	public IntPtr GetWindowParent(IntPtr hwnd)
	{
		// Flag 1 is GA_PARENT; GetWindowRoot uses 2, GA_ROOT.
		return GetAncestor(hwnd, 1u);
	}

	public IntPtr GetWindowRoot(IntPtr hwnd)
	{
		return GetAncestor(hwnd, 2u);
	}

	public void HideWindow(IntPtr hWnd)
	{
		SetForegroundWindow(hWnd);
		EnableWindow(hWnd, 0);
		// Flags 0x91 are SWP_HIDEWINDOW, SWP_NOACTIVATE and SWP_NOSIZE, so the disabled window is
		// hidden off screen with its size kept.
		SetWindowPos(hWnd, new IntPtr(0), -10000, -10000, 0, 0, 0x91u);
	}

	public void ShowWindow(IntPtr parentHwnd, IntPtr hwnd, int left, int top, int width, int height, float zoomScale)
	{
		EnableWindow(hwnd, 1);
		IntPtr dpiForWindow = GetDpiForWindow(parentHwnd);
		// 96 DPI is the 100% baseline. Example: 144 DPI gives 1.5; with zoom 1, left 100 becomes
		// 150 and top 10 becomes (10 + 32) * 1.5 = 63.
		double dpiScale = (double)dpiForWindow.ToInt32() / 96.0;
		// Flags 80 are SWP_SHOWWINDOW and SWP_NOACTIVATE.
		SetWindowPos(hwnd, new IntPtr(0), (int)Math.Round((double)left * dpiScale * (double)zoomScale), (int)Math.Round((double)(top + 32) * dpiScale * (double)zoomScale), (int)Math.Round((double)width * dpiScale * (double)zoomScale), (int)Math.Round((double)height * dpiScale * (double)zoomScale), 80u);
	}

	public void ActivateWindow(IntPtr hwnd)
	{
		// Flags 67 are SWP_SHOWWINDOW, SWP_NOMOVE and SWP_NOSIZE, so the zero position and size
		// are ignored.
		SetWindowPos(hwnd, new IntPtr(0), 0, 0, 0, 0, 67u);
		SetForegroundWindow(hwnd);
	}
}
