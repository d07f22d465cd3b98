using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;

namespace C9Automation.Instances
{
    /// <summary>
    /// Puts launched client processes in Windows job objects so they end when the job handle
    /// closes, and tracks the ids of wrapped shell subprocesses already claimed.
    /// </summary>
    internal class JobObjects
    {
        #region imports
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateJobObject(IntPtr a, string lpName);

        [DllImport("kernel32.dll")]
        static extern bool SetInformationJobObject(IntPtr hJob, JobObjectInfoType infoType,
            IntPtr lpJobObjectInfo, uint cbJobObjectInfoLength);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool AssignProcessToJobObject(IntPtr job, IntPtr process);
        #endregion

        #region Structs and const

        private struct IoCounters
        {
            public ulong ReadOperationCount;
            public ulong WriteOperationCount;
            public ulong OtherOperationCount;
            public ulong ReadTransferCount;
            public ulong WriteTransferCount;
            public ulong OtherTransferCount;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct JobObjectBasicLimitInformation
        {
            public Int64 PerProcessUserTimeLimit;
            public Int64 PerJobUserTimeLimit;
            public Int16 LimitFlags;
            public UIntPtr MinimumWorkingSetSize;
            public UIntPtr MaximumWorkingSetSize;
            /// <summary>
            /// Field widths here must match the native layout for SizeOf and StructureToPtr to
            /// produce a buffer the API accepts.
            /// </summary>
            public Int16 ActiveProcessLimit;
            public Int64 Affinity;
            public Int16 PriorityClass;
            public Int16 SchedulingClass;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct JobObjectExtendedLimitInformation
        {
            public JobObjectBasicLimitInformation BasicLimitInformation;
            public IoCounters IoInfo;
            public UIntPtr ProcessMemoryLimit;
            public UIntPtr JobMemoryLimit;
            public UIntPtr PeakProcessMemoryUsed;
            public UIntPtr PeakJobMemoryUsed;
        }

        enum JobObjectInfoType
        {
            /// <summary>
            /// Information class value for the extended limit structure passed to
            /// SetInformationJobObject.
            /// </summary>
            ExtendedLimitInformation = 9
        }

        #endregion

        /// <summary>
        /// Static, so claimed subprocess ids are shared across every pool in the process; an id
        /// must be removed when its instance is discarded, or the same id can never be claimed
        /// again.
        /// </summary>
        private static List<int> JobsInObject { get; set; } = new List<int>();

        public static void RemoveProcessIdFromJobInObject(int processId)
        {
            JobsInObject.Remove(processId);
        }

        public static List<int> GetProcessIdsFromJobsInObject()
        {
            return JobsInObject;
        }

        /// <summary>
        /// Adds process to job object. Due to the fact that trader uses a subprocess (DrameNix wrapper)
        /// this function looks for a subprocess and may replace the current IProcess with another one
        /// if the process is part of a wrapper.
        /// Be sure to use as
        /// JobObject.AddProcessToJobObject(ref process)
        /// </summary>
        /// <param name="process">Take reference  to ensure mutating of internal variable memory address</param>
        public static void AddProcessToJobObject(ref Process process)
        {
            // Each call creates a new job; the handle is never closed here, so the kill-on-close
            // limit only applies once the handle closes, such as when this test process exits.
            var h = CreateJobObject(IntPtr.Zero, null);
            var info = new JobObjectExtendedLimitInformation
            {
                BasicLimitInformation = { LimitFlags = 0x2000 /*=0x2000:KILL_ON_JOB_CLOSE*/}
            };
            var length = Marshal.SizeOf(typeof(JobObjectExtendedLimitInformation));
            var extendedInfoPtr = Marshal.AllocHGlobal(length);
            Marshal.StructureToPtr(info, extendedInfoPtr, false);

            // Only the SetLastError import reports a reliable error code; this call's import does
            // not set it.
            if (!SetInformationJobObject(h, JobObjectInfoType.ExtendedLimitInformation, extendedInfoPtr,
                    (uint)length))
                throw new Exception($"Unable to set information. Error: {Marshal.GetLastWin32Error()}");

            // Skipped if the call above throws, which leaks the buffer.
            Marshal.FreeHGlobal(extendedInfoPtr);

            // With this argument the started process is a launcher, so the real client must be
            // found among DrameNix processes after a fixed 3 second wait.
            if (process.StartInfo.Arguments.Contains(" --processStart "))
            {
                Thread.Sleep(3000);
                Process[] subProcesses = Process.GetProcessesByName("DrameNix");
                foreach (var item in subProcesses)
                {
                    Regex rgx = new Regex(@"(\d+).(\d+).(\d+).(\d+)");
                    var match = rgx.Match(item.MainWindowTitle);

                    // Windows whose title holds this address are not taken; the first other
                    // unclaimed DrameNix replaces the caller's process.
                    var ipReturned = match.Value == "10.0.0.0";
                    if (!JobsInObject.Contains(item.Id) && !ipReturned)
                    {
                        // The ref parameter lets the caller's variable point to the subprocess
                        // found here.
                        process = item;
                        JobsInObject.Add(process.Id);
                        break;
                    }
                }
            }

            // If no subprocess matched, the original process is assigned instead.
            if (!AssignProcessToJobObject(h, process.Handle))
                throw new Exception($"Unable to assign process to job object. Error: {Marshal.GetLastWin32Error()}");
        }
    }
}
