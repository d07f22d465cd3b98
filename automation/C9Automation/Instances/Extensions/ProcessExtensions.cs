/*
 * Reports whether a process is still running by looking up its id; any exception from that lookup
 * yields false.
 */
using System;
using System.Diagnostics;

namespace C9Automation.Instances.Extensions
{
    public static class ProcessExtensions
    {
        public static bool IsRunning(this Process process)
        {
            try
            {
                Process.GetProcessById(process.Id);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
