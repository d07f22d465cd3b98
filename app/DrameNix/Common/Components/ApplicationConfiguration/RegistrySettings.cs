/*
 * Keeps the current user's Run entry for the client in step with the auto-start setting. The entry
 * holds either the executable path or a launcher command.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class RegistrySettings
    {
        /// <summary>
        /// Opened writable once, when the class is first used, and shared by every call.
        /// </summary>
        static private readonly RegistryKey _registryKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);

        /// <summary>
        /// Adds, updates or removes the "QuabeVia" value under the current user's Run key so the
        /// client starts with Windows.
        /// </summary>
        static public void UpdateAutoStart(bool autoStart, bool squirrelAutoUpdate, string assemblyLocation)
        {
            if (autoStart)
            {
                string directory = System.IO.Path.GetDirectoryName(assemblyLocation);
                string processName = System.IO.Path.GetFileName(assemblyLocation);
                // Example: C:\Apps\Q\current\Client.exe gives the command C:\Apps\Q\Update.exe
                // --processStart Client.exe, which points one directory up from the executable.
                string updateExeDirectory = System.IO.Path.GetFullPath(directory + "\\..\\");
                string fullPath = squirrelAutoUpdate ?
                     updateExeDirectory + "Update.exe --processStart " + processName
                     :
                     assemblyLocation;
                // The value is written only when the stored one differs.
                if (_registryKey.GetValue("QuabeVia") as string != fullPath)
                {
                    _registryKey.SetValue("QuabeVia", fullPath);
                }
            }
            else
            {
                // Checked first because DeleteValue throws when the value is missing.
                var foundIt = _registryKey.GetValueNames().Contains("QuabeVia");
                if (foundIt)
                {
                    _registryKey.DeleteValue("QuabeVia");
                }
            }
        }
    }
}
