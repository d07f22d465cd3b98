/*
 * Starts, tracks and stops one trader client process for UI automation. Start resolves the
 * executable, launches it and waits for a main window, then creates a UiAgent bound to the process
 * id. Stop and Dispose ask that window to close and wait for a bounded time. GetPathToDrameNix
 * supplies the path to LaunchTraderClient, so a missing executable surfaces as an exception from
 * Start.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using C9Automation.Instances;
using C9Automation.Instances.Extensions;

namespace C9UIAutomation
{
    public class SimpleInstanceManager
    {
        /// <summary>
        /// Win32 WM_CLOSE message, posted to the main window so the client shuts down through its
        /// normal close path.
        /// </summary>
        protected const int WM_CLOSE = 0x0010;

        [DllImport("user32.dll")]
        protected static extern IntPtr PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public bool IsStarted => Process != null && Process.IsRunning();

        public string TraderExePath { get; set; }
        public string StartupArgs { get; set; }
        public Process Process { get; set; }
        public IUiAgent UiAgent { get; private set; }

        public SimpleInstanceManager(string traderExePath, string startupArgs)
        {
            TraderExePath = traderExePath;
            StartupArgs = startupArgs;
        }

        public virtual bool Start()
        {
            // Launches only when no running process is held, so calling Start twice reuses the
            // first process.
            if (!IsStarted)
            {
                Process = LaunchTraderClient(TraderExePath, StartupArgs);
            }

            if (!IsStarted)
            {
                return false;
            }

            // A new UiAgent is created on every successful call, including when the process was
            // already running.
            UiAgent = new UiAgent(Process.Id);
            return true;
        }

        public virtual bool Stop()
        {
            if (!Process.HasExited)
            {
                // PostMessage returns without waiting, so WaitForExit gives the client up to 10
                // seconds (10,000 ms) to exit; Stop returns true whether or not it did.
                PostMessage(Process.MainWindowHandle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                Process.WaitForExit((int)(TimeSpan.FromSeconds(10)).TotalMilliseconds);
            }

            return true;
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// The path comes from GetPathToDrameNix, so the traderExePath parameter is not used here; a
        /// null args falls back to "-a".
        /// </summary>
        private Process LaunchTraderClient(string traderExePath, string args = null)
        {
            var path = GetPathToDrameNix();

            // File.Exists is false for a null path, so the null returned when no candidate exists
            // also ends here with an exception.
            if (!File.Exists(path))
            {
                throw new ArgumentNullException(path, $"Incomplete path to trader's exe: {path}");
            }

            var fullPath = Path.GetFullPath(path);
            var processStartInfo = new ProcessStartInfo(fullPath)
            {
                Arguments = args ?? "-a",
                UseShellExecute = true,
                WindowStyle = ProcessWindowStyle.Normal
            };

            var runningApplication = Process.Start(processStartInfo);
            System.Threading.Thread.Sleep(3000);
            JobObjects.AddProcessToJobObject(ref runningApplication);
            var launchStart = DateTime.Now;
            var launchTimeout = TimeSpan.FromSeconds(30);

            // Polls every 500 ms for up to 30 seconds, at most about 60 checks, and stops early
            // once a main window handle appears.
            while (DateTime.Now - launchStart < launchTimeout)
            {
                // Refresh discards the Process object's cached values; without it,
                // MainWindowHandle would keep reporting the handle read on first access.
                runningApplication?.Refresh();
                if (runningApplication?.MainWindowHandle != IntPtr.Zero)
                {
                    break;
                }

                System.Threading.Thread.Sleep(500);
            }

            // Throws when no window appeared within the timeout, even if the process is still
            // running.
            if (runningApplication == null || runningApplication.MainWindowHandle == IntPtr.Zero)
            {
                throw new Exception("The application did not start.");
            }

            return runningApplication;
        }

        /// <summary>
        /// Search order: the configured TraderExePath, then DrameNix.exe in the current directory,
        /// then build\bin\Debug under it. Returns null when none exists.
        /// </summary>
        public string GetPathToDrameNix()
        {
            const string traderExe = "DrameNix.exe";
            string path = string.Empty;

            if (File.Exists(TraderExePath))
            {
                return TraderExePath;
            }

            path = Path.Combine(Environment.CurrentDirectory, traderExe);
            if (File.Exists(path))
            {
                return path;
            }

            path = Path.Combine(Environment.CurrentDirectory, "build", "bin", "Debug", traderExe);
            if (File.Exists(path))
            {
                return path;
            }

            return null;
        }
    }
}
