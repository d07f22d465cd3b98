/*
 * Starts WinAppDriver if no process of that name is running, or else returns the first running
 * one. A new process is started hidden through the shell, registered via JobObjects, then checked
 * every 500 ms for up to 30 seconds until IsRunning reports true. It is returned either way, so a
 * caller may get a process that has not reached that state.
 */
using C9Automation.Instances;
using C9Automation.Instances.Extensions;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace C9Automation.Utils
{
    public class Utils
    {
        public static Process StartWinAppDriver()
        {
            var path = Path.GetFullPath("C:\\Program Files (x86)\\Windows Application Driver\\WinAppDriver.exe");

            var processes = Process.GetProcessesByName("winappdriver");
            if (processes.Length != 0)
                return processes.First();

            var startInfo = new ProcessStartInfo(path)
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = true
            };
            // With shell execute, Process.Start can return null when no new process is launched,
            // which the null checks below allow for.
            var appDriver = Process.Start(startInfo);
            JobObjects.AddProcessToJobObject(ref appDriver);

            var startTime = DateTime.Now;
            while (DateTime.Now - startTime < TimeSpan.FromSeconds(30))
            {
                appDriver?.Refresh();

                if (appDriver != null && appDriver.IsRunning())
                    break;

                Thread.Sleep(500);
            }
            return appDriver;
        }
    }
}
