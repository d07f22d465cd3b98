/*
 * Reads one value from a subkey of HKEY_LOCAL_MACHINE as a string. It returns an empty string when
 * the key is missing, when the value is neither DWord nor String, or when reading fails.
 */
using System;
using DrameNix.Common.Components.Logging;
using DrameNix.Contracts;
using Microsoft.Win32;
using C9Logging.Contracts;

namespace DrameNix.Common.Components.OS
{
    public class RegistryUtil
    {
        private static readonly ILogService _logService = LogService.Instance;

        public static string GetRegistryValue(string key, string name)
        {
            string value = string.Empty;
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(key);
            if (registryKey == null)
            {
                return value;
            }

            // A missing value name makes GetValueKind throw; that error and any other is logged,
            // and the empty string is returned. A DWord of 1 comes back as "1".
            try
            {
                RegistryValueKind kind = registryKey.GetValueKind(name);
                if (kind == RegistryValueKind.DWord || kind == RegistryValueKind.String)
                {
                    value = registryKey.GetValue(name).ToString();
                }
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Unable to read CRWS registry. message=" + ex.Message);
            }

            return value;
        }
    }
}
