/*
 * Finds which processes hold a file open by using the Windows Restart Manager, and can wait for
 * that lock to clear. WhoIsLocking opens a session under a fresh GUID key and registers the one
 * path. It asks for the list twice, first for the count and then with a buffer of that size, maps
 * the process ids to Process objects, and ends the session. WaitForRelease polls WhoIsLocking and
 * logs each newly seen locker. It stops when no process is found, when an error occurs, or when
 * its time budget is spent.
 */
using DrameNix.Common.Components.OS;
using DrameNix.Common.Extensions;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;

namespace QuabeVia.Components.VoiceRecording
{
    public static class FileUtil
    {
        // A handle to the Restart Manager session is required to register resources
        // and obtain information about processes locking those resources

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Sequential Unicode layout, so that each element of the array passed to RmGetList lines
        /// up field by field; the names are inline buffers of 256 and 64 characters, and only
        /// Process is read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct RmProcessInfo
        {
            public readonly RmUniqueProcess Process;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CchRmMaxAppName + 1)]
            private readonly string AppName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CchRmMaxSvcName + 1)]
            private readonly string ServiceShortName;

            private readonly uint AppStatus;
            private readonly uint TsSessionId;

            [MarshalAs(UnmanagedType.Bool)]
            private readonly bool Restartable;
        }

        private const int RmRebootReasonNone = 0;
        private const int CchRmMaxAppName = 255;
        private const int CchRmMaxSvcName = 63;

        /// <summary>
        /// Process id plus start time; only dwProcessId is used, to look the process up.
        /// </summary>
        private struct RmUniqueProcess
        {
            public int dwProcessId;
            public readonly System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmRegisterResources(uint pSessionHandle,
            uint nFiles,
            string[] rgsFilenames,
            uint nApplications,
            [In] RmUniqueProcess[] rgApplications,
            uint nServices,
            string[] rgsServiceNames);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto)]
        private static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, string strSessionKey);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmGetList(uint dwSessionHandle,
            out uint pnProcInfoNeeded,
            ref uint pnProcInfo,
            [In][Out] RmProcessInfo[] rgAffectedApps,
            ref uint lpdwRebootReasons);

        /// <summary>
        /// Each iteration takes 100 from the budget, whatever time WhoIsLocking took, so 1000 gives
        /// at most 10 checks about 100 ms apart. Returns nothing, so a caller cannot tell whether
        /// the lock cleared or the budget ran out.
        /// </summary>
        public static void WaitForRelease(int timeOutMilliseconds, string fullFilePath)
        {
            var lastProcess = string.Empty;
            while (timeOutMilliseconds > 0)
            {
                timeOutMilliseconds -= 100;

                try
                {
                    string error;
                    var processes = WhoIsLocking(fullFilePath, out error);

                    // A Restart Manager failure ends the wait after one extra second instead of
                    // retrying.
                    if (!string.IsNullOrEmpty(error))
                    {
                        Logger.Warn(error);

                        // We couldn't restart the RestartMagaer, likely because another app was doing so, wait a little longer.
                        Thread.Sleep(1000);
                        break;
                    }

                    // No locking process was found, so the file is free and waiting stops.
                    if (processes == null || !processes.Any())
                    {
                        break;
                    }

                    // Logs a process only when its name differs from the last one logged, so the
                    // same locker is not reported every 100 ms.
                    foreach (var process in processes.Where(process => !lastProcess.Equals(process.ProcessName)))
                    {
                        lastProcess = process.ProcessName;
                        Logger.Warn($"Recording File Locked. path={fullFilePath} processName={process.ProcessName}");
                    }
                }
                catch (Exception ex)
                {
                    // Any exception likewise ends the wait after a one-second pause.
                    Logger.Warn(ex, ex.Message);
                    Thread.Sleep(1000);
                    break;
                }

                Thread.Sleep(100);
            }
        }

        public static List<Process> WhoIsLocking(string path, out string error)
        {
            error = null;
            // A new GUID on each call gives each session its own key.
            var key = Guid.NewGuid().ToString();
            var processes = new List<Process>();
            uint session;

            var res = RmStartSession(out session, 0, key);
            if (res != 0)
            {
                error = $"WhoIsLocking: Could not begin restart session.  Unable to determine file locker. state=RmStartSession response={res}";
                return null;
            }

            try
            {
                uint pnProcInfo = 0,
                    lpdwRebootReasons = RmRebootReasonNone;

                var resources = new[] { path };

                // Registers one file, with no applications or services.
                res = RmRegisterResources(session, (uint)resources.Length, resources, 0, null, 0, null);

                if (res != 0)
                {
                    error = $"WhoIsLocking: Could not register resource. state=RmRegisterResources response={res}";
                    return null;
                }

                uint pnProcInfoNeeded;
                // The first call passes a zero-length buffer: a result of 0 means no process holds
                // the file and the empty list is returned, while 234 means entries exist and
                // pnProcInfoNeeded holds how many.
                res = RmGetList(session, out pnProcInfoNeeded, ref pnProcInfo, null, ref lpdwRebootReasons);

                if (res == 234)
                {
                    var processInfo = new RmProcessInfo[pnProcInfoNeeded];
                    // pnProcInfo tells the second call how many entries the array can take, and
                    // after it returns it serves as the count of entries to read.
                    pnProcInfo = pnProcInfoNeeded;

                    //Get the list
                    res = RmGetList(session, out pnProcInfoNeeded, ref pnProcInfo, processInfo, ref lpdwRebootReasons);

                    if (res == 0)
                    {
                        processes = new List<Process>((int)pnProcInfo);

                        // Enumerate all of the results and add them to the 
                        // list to be returned
                        for (var i = 0; i < pnProcInfo; i++)
                        {
                            try
                            {
                                // A process that has exited since the list was made throws
                                // ArgumentException; it is logged and left out, so the list can be
                                // shorter than pnProcInfo.
                                processes.Add(Process.GetProcessById(processInfo[i].Process.dwProcessId));
                            }
                            // catch the error -- in case the process is no longer running
                            catch (ArgumentException ex)
                            {
                                Logger.Warn(ex, $"WhoIsLocking: Getting Processes state=RmGetList response={res}");
                            }
                        }
                    }
                    else
                    {
                        error = $"WhoIsLocking: Could not list processes locking resource. state=RmGetList response={res}";
                        return null;
                    }
                }
                else if (res != 0)
                {
                    error = $"WhoIsLocking: Could not list processes locking resource. Failed to get size of result. response={res}";
                    return null;
                }
            }
            finally
            {
                // Runs on every path after a successful start, including the early null returns.
                RmEndSession(session);
            }

            // Null comes back only with error set; otherwise the result is a list, possibly empty.
            return processes;
        }
    }
}
