/*
 * Registers the running executable in the current user's registry hive as the handler for a URL
 * scheme, so the shell can launch it with the clicked link. AddAppUrlCapacityToRegistry writes the
 * scheme key, a ProgID named app.url with its icon and open command, and a Capabilities key that
 * is listed under RegisteredApplications. All writes sit in one try block, so a failure logs and
 * skips the remaining writes while the earlier ones stay in place.
 */
using System;
using System.Reflection;
using C9Logging.Contracts;
using Microsoft.Win32;

namespace DrameNix.Common.Services
{
    public class RegistryService : IRegistryService
    {
        /// <summary>
        /// Resolved once per process from the entry assembly and used for both the icon and the
        /// launch command.
        /// </summary>
        private static readonly string SHELL_EXECUTABLE_PATH = Assembly.GetEntryAssembly().Location;

        private readonly ILogService _logService;
        
        public RegistryService(ILogService logService)
        {
            _logService = logService;
        }

        public void AddAppUrlCapacityToRegistry ( string app, string url )
        {
            try
            {
                string base1 = "HKEY_CURRENT_USER\\Software\\Classes\\" + url;
                
                // A null value name writes the key's default value, and Registry.SetValue creates
                // any missing keys along the full path.
                Registry.SetValue(base1, (string) null, (object) ("URL:" + url + " Protocol"), RegistryValueKind.String);
                
                // An empty "URL Protocol" value is what marks the key as a URL scheme for the
                // shell.
                Registry.SetValue(base1, "URL Protocol", (object) "", RegistryValueKind.String);
                
                // With app "Foo" and url "tel", this ProgID key is
                // HKEY_CURRENT_USER\Software\Classes\Foo.tel, and the next lines add its
                // DefaultIcon and Shell\Open\Command subkeys.
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\Classes\\" + app + "." + url, (string) null, (object) "", RegistryValueKind.String);
                
                // The ",1" suffix selects icon index 1 inside the executable.
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\Classes\\" + app + "." + url + "\\DefaultIcon", (string) null, (object) (SHELL_EXECUTABLE_PATH + ",1"), RegistryValueKind.String);
                
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\Classes\\" + app + "." + url + "\\Shell", (string) null, (object) "", RegistryValueKind.String);
                
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\Classes\\" + app + "." + url + "\\Shell\\Open", (string) null, (object) "", RegistryValueKind.String);
                
                // The shell replaces %1 with the full URL, so the app starts with a -dialnumber
                // argument that holds the link exactly as clicked.
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\Classes\\" + app + "." + url + "\\Shell\\Open\\Command", (string) null, (object) (SHELL_EXECUTABLE_PATH + " -dialnumber=\"%1\""), RegistryValueKind.String);
                
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\" + app, (string) null, (object) "", RegistryValueKind.String);
                
                string base2 = "HKEY_CURRENT_USER\\Software\\" + app + "\\Capabilities";
                
                Registry.SetValue(base2, "ApplicationDescription", (object) "Northwind Telephony Inc", RegistryValueKind.String);
                
                Registry.SetValue(base2, "ApplicationName", (object) (app ?? ""), RegistryValueKind.String);
                
                // Maps the scheme name to the ProgID, for example tel to Foo.tel, under the app's
                // Capabilities key.
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\" + app + "\\Capabilities\\URLAssociations", url ?? "", (object) (app + "." + url), RegistryValueKind.String);
                
                // The value is a path relative to HKEY_CURRENT_USER that points at the
                // Capabilities key written above.
                Registry.SetValue("HKEY_CURRENT_USER\\SOFTWARE\\RegisteredApplications", app ?? "", (object) ("Software\\" + app + "\\Capabilities"), RegistryValueKind.String);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so callers get no signal that
                // registration failed.
                _logService.Error(ex, "Unable to write app url capacity to registry. message=" + ex.Message);
            }
        }
    }
}
