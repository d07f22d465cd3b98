/*
 * Registers the entry executable under HKEY_CURRENT_USER as the handler for a URL scheme. It
 * writes a protocol key, a ProgID named app.url whose open command launches the executable with
 * -dialnumber="%1", and a Capabilities key listed under RegisteredApplications so Windows can
 * offer the app for that scheme. Any exception is logged and swallowed, so keys written before the
 * failure stay in place.
 */
using System.Reflection;
using DrameNix.Contracts;
using Microsoft.Win32;
using C9Logging.Contracts;

namespace DrameNix.Common.Services
{
    public class RegistryService : IRegistryService
    {
        /// <summary>
        /// Captured once when the type initializes and reused for the icon and command paths.
        /// </summary>
        private static readonly string SHELL_EXECUTABLE_PATH = Assembly.GetEntryAssembly().Location;
        private readonly ILogService _logService;

        public RegistryService(ILogService logService)
        {
            _logService = logService;
        }

        public void AddAppUrlCapacityToRegistry(string app, string url)
        {
            try
            {
                string urlPath = @"HKEY_CURRENT_USER\Software\Classes\" + url;
                // The default value names the protocol, and the empty "URL Protocol" value marks
                // the key as a URL scheme for the Windows shell.
                Registry.SetValue(urlPath, null, "URL:" + url + " Protocol", RegistryValueKind.String);
                Registry.SetValue(urlPath, "URL Protocol", "", RegistryValueKind.String);

                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Classes\" + app + "." + url, null, @"", RegistryValueKind.String);
                // The ",1" suffix selects icon index 1 from the executable's resources.
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Classes\" + app + "." + url + @"\DefaultIcon", null, @"" + SHELL_EXECUTABLE_PATH + ",1", RegistryValueKind.String);
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Classes\" + app + "." + url + @"\Shell", null, @"", RegistryValueKind.String);
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Classes\" + app + "." + url + @"\Shell\Open", null, @"", RegistryValueKind.String);
                // The shell replaces %1 with the full URL that was opened. The quotes keep paths
                // containing spaces intact.
                Registry.SetValue(@"HKEY_CURRENT_USER\Software\Classes\" + app + "." + url + @"\Shell\Open\Command", null, @"""" + SHELL_EXECUTABLE_PATH + @""" -dialnumber=""%1""", RegistryValueKind.String);

                Registry.SetValue(@"HKEY_CURRENT_USER\Software\" + app, null, @"", RegistryValueKind.String);
                string appPath = @"HKEY_CURRENT_USER\Software\" + app + @"\Capabilities";
                Registry.SetValue(appPath, "ApplicationDescription", "Northwind Telephony Inc", RegistryValueKind.String);
                Registry.SetValue(appPath, "ApplicationName", app ?? "", RegistryValueKind.String);

                Registry.SetValue(@"HKEY_CURRENT_USER\Software\" + app + @"\Capabilities\URLAssociations", url ?? "", app + "." + url, RegistryValueKind.String);
                // Points RegisteredApplications at the Capabilities key through a path relative to
                // HKEY_CURRENT_USER.
                Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\RegisteredApplications", app ?? "", @"Software\" + app + @"\Capabilities", RegistryValueKind.String);
            }
            catch (System.Exception ex)
            {
                // Logs and returns without rethrowing, so callers are not told that registration
                // failed.
                _logService.Error(ex, "Unable to write app url capacity to registry. message=" + ex.Message);
            }
        }
    }
}
