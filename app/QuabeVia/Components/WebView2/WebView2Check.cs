using Microsoft.Win32;

namespace QuabeVia.Components.WebView2
{
    public static class WebView2Check
    {
        public static bool IsWebView2RuntimeInstalled(out string version)
        {
            var regKeyPaths = new[]
            {
                @"SOFTWARE\WOW6432Node\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}",
                @"Software\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}"
            };

            foreach (var keyPath in regKeyPaths)
            {
                var machineInstall = GetRegistryValue(RegistryHive.LocalMachine, keyPath, "pv");
                if (IsValidVersion(machineInstall))
                {
                    version = machineInstall;
                    return true;
                }

                var userInstall = GetRegistryValue(RegistryHive.CurrentUser, keyPath, "pv");
                if (IsValidVersion(userInstall))
                {
                    version = userInstall;
                    return true;
                }
            }

            version = null;
            return false;
        }

        private static string GetRegistryValue(RegistryHive hive, string path, string name)
        {
            // The 64-bit view is opened explicitly, so the WOW6432Node path is read as written
            // rather than redirected. A missing key or a non-string value yields null.
            using (var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
            using (var subKey = baseKey.OpenSubKey(path))
            {
                return subKey?.GetValue(name) as string;
            }
        }

        private static bool IsValidVersion(string version)
        {
            return !string.IsNullOrEmpty(version) && version != "0.0.0.0";
        }
    }
}
