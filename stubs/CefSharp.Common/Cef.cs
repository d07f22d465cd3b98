// Stand-in for CefSharp (package CefSharp.Common): Cef's start and shut-down, its settings and the
// proxy setting. Starting records only that Cef counts as started.
using System.Collections.Generic;

namespace CefSharp
{
    public static class Cef
    {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(CefSettingsBase settings, bool performDependencyCheck = true, object cefApp = null)
        {
            IsInitialized = true;
            return true;
        }

        public static void PreShutdown()
        {
        }

        public static void Shutdown()
        {
            IsInitialized = false;
        }
    }

    public enum LogSeverity
    {
        Default,
        Verbose
    }

    /// <summary>
    /// Command line switches for Cef: a switch alone, or a switch with its value.
    /// </summary>
    public class CommandLineArgDictionary : Dictionary<string, string>
    {
        public void Add(string arg)
        {
            Add(arg, string.Empty);
        }
    }

    public abstract class CefSettingsBase
    {
        public CommandLineArgDictionary CefCommandLineArgs { get; } = new CommandLineArgDictionary();

        public string CachePath { get; set; }

        public string LogFile { get; set; }

        public LogSeverity LogSeverity { get; set; }

        public bool PersistSessionCookies { get; set; }
    }

    public class ProxyOptions
    {
        public ProxyOptions(string ip, string port, string username, string password, string bypassList)
        {
        }
    }

    public static class CefSharpSettings
    {
        public static ProxyOptions Proxy { get; set; }
    }
}
