/*
 * Wraps one running trader process with the WindowsDriver session attached to its main window and
 * the pool that handed it out. Window state changes go through the Win32 ShowWindow call on the
 * process's main window handle, while sizing, waits and element lookups go through the session.
 * Quit ends both the process and the session, and the pool calls it when an instance is returned
 * as not reusable.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using C9Automation.Instances.Extensions;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Appium;
using OpenQA.Selenium.Appium.Windows;

namespace C9Automation.Instances
{
    public class TraderInstance : ITraderInstance
    {
        /// <summary>
        /// Command values for the Win32 ShowWindow call; SelectTraderWindowSize maps each
        /// TraderWindowSize case to one of them.
        /// </summary>
        private const int SW_MINIMIZE = 6;
        private const int SW_RESTORE = 9;
        private const int SW_NORMAL = 1;
        private const int SW_SHOW = 5;
        private const int SW_MAXIMIZE = 3;

        [DllImport("user32.dll")]
        protected static extern IntPtr PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Whitespace is stripped from the automation id only for the file name; the lookup uses
        /// the id as given and waits up to 30 seconds. The Guid suffix keeps repeated shots of one
        /// element from overwriting each other.
        /// </summary>
        public void TaskScreenshotByAutomationId(string automationId)
        {
            // Take screenshot of element specified with automation id
            var re = new Regex(@"\s+");
            var name = re.Replace(automationId, "");

            AppiumElement element = Session.WaitForElementByAccessibilityId(automationId, TimeSpan.FromSeconds(30));
            var screenshot = element.GetScreenshot();
            screenshot.SaveAsFile($"c:\\tradertemp\\{name}_{Guid.NewGuid()}.jpg");
        }

        public void MinimizeWindow()
        {
            SelectTraderWindowSize(TraderWindowSize.Minimize);
        }

        public void MaximizeWindow()
        {
            SelectTraderWindowSize(TraderWindowSize.Maximize);
        }

        /// <summary>
        /// This parameterless method sits beside the imported ShowWindow(IntPtr, int), and the
        /// different signature keeps the two apart. It restores this window and minimizes every
        /// other live instance in the active pool; instances whose process has exited are skipped.
        /// </summary>
        public void ShowWindow()
        {
            foreach (var i in InstancePool.GetActivePool())
            {
                if (i.Process.HasExited)
                {
                    continue;
                }
                // will trigger when i != null
                if (i is ITraderInstance item)
                {
                    // If item is the current process,
                    // then show and restore current window, bring it
                    // to the front
                    if (item.Process.Id == this.Process.Id)
                    {
                        SelectTraderWindowSize(TraderWindowSize.Restore);
                    }
                    else
                    {
                        // Minimize other instances windows
                        // So current process will be in focus and shown
                        item.SelectTraderWindowSize(TraderWindowSize.Minimize);
                    }
                }
            }
        }

        public void RestoreWindow()
        {
            SelectTraderWindowSize(TraderWindowSize.Restore);
        }

        public void ShowNormalWindow()
        {
            SelectTraderWindowSize(TraderWindowSize.Normal);
        }

        public ITraderInstancePool InstancePool { get; }
        public Process Process { get; }
        public WindowsDriver Session { get; }

        public TraderInstance(Process process, WindowsDriver session, ITraderInstancePool instancePool)
        {
            InstancePool = instancePool;
            Process = process;
            Session = session;
        }

        /// <summary>
        /// Posts 0x0010 (WM_CLOSE) so the trader can close itself, waits up to 10 seconds, then
        /// kills it if still running. Errors from closing the session are swallowed, since the
        /// window it was attached to may already be gone.
        /// </summary>
        public virtual void Quit()
        {
            if (!Process.HasExited)
            {
                PostMessage(Process.MainWindowHandle, 0x0010, IntPtr.Zero, IntPtr.Zero);
                Process.WaitForExit((int)TimeSpan.FromSeconds(10).TotalMilliseconds);

                if (!Process.HasExited)
                    Process.Kill();
            }

            try
            {
                Session.Close();
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Despite the name this does not block: it only sets the driver's implicit wait, so later
        /// element lookups poll for up to this duration. Use Wait to pause the thread.
        /// </summary>
        public void Sleep(TimeSpan duration)
        {
            Session.Manage().Timeouts().ImplicitWait = duration;
        }

        /// <summary>
        /// Treats zero as not given: TimeSpan.Zero becomes defaultInSecond seconds, any other value
        /// is returned unchanged. For example, Zero with the default gives 3 seconds.
        /// </summary>
        public static TimeSpan DurationSetter(TimeSpan searchForDuration, int defaultInSecond=3)
        {
            if (searchForDuration == TimeSpan.Zero)
                searchForDuration = TimeSpan.FromSeconds(defaultInSecond);

            return searchForDuration;
        }

        /// <summary>
        /// Values without a case leave the window as it is.
        /// </summary>
        public void SelectTraderWindowSize(TraderWindowSize windowSize)
        {
            switch (windowSize)
            {
                case TraderWindowSize.Minimize:
                    ShowWindow(Process.MainWindowHandle, SW_MINIMIZE);
                    break;
                case TraderWindowSize.Restore:
                    ShowWindow(Process.MainWindowHandle, SW_RESTORE);
                    break;
                case TraderWindowSize.Maximize:
                    ShowWindow(Process.MainWindowHandle, SW_MAXIMIZE);
                    break;
                case TraderWindowSize.Normal:
                    ShowWindow(Process.MainWindowHandle, SW_NORMAL);
                    break;
                case TraderWindowSize.Show:
                    ShowWindow(Process.MainWindowHandle, SW_SHOW);
                    break;
            }

        }

        public WindowSizes.Rect WindowRect()
        {
            WindowSizes.Rect rect;

            if (WindowSizes.GetWindowRect(Process.MainWindowHandle, out rect))
            {
                return rect;
            }

            throw new Exception($"Could not retrieve windows bounding rectangle position with pid: {Process.Id}");
        }

        /// <summary>
        /// Clamps to the desktop size first and then to the minimum trader size, so the minimum
        /// wins if they conflict. For example, 3000x200 on a 1920x1080 desktop with an 800x600
        /// minimum becomes 1920x600.
        /// </summary>
        public void AdjustTraderWindow(int x, int y)
        {
            Size desktopSize = WindowSizes.GetDesktopSize();
            Size minSize = WindowSizes.GetMinimumTraderWindowSize();
            var size = new Size(x, y);

            if (size.Height > desktopSize.Height) size.Height = desktopSize.Height;
            if (size.Width > desktopSize.Width) size.Width = desktopSize.Width;

            if (size.Height < minSize.Height) size.Height = minSize.Height;
            if (size.Width < minSize.Width) size.Width = minSize.Width;

            Session.Manage().Window.Size = size;
        }

        /// <summary>
        /// Blocks the calling thread, unlike Sleep, which only changes the driver's implicit wait.
        /// </summary>
        public void Wait(TimeSpan duration)
        {
            // A shorter wait to stimulate action across to trader
            Thread.Sleep(duration);
        }

        public void Wait(int durationInMilliseconds)
        {
            Thread.Sleep(TimeSpan.FromMilliseconds(durationInMilliseconds));
        }
    }
}
