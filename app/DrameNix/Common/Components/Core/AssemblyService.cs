/*
 * Reads the product version and install-type flags from app settings once, at construction, and
 * serves them as strings and Version objects. When a value is missing, it falls back to attributes
 * of the executing assembly. The product version arrives encrypted and is decrypted, then cut at
 * the first '-' before parsing, so the string getters keep any suffix and the Version getters drop
 * it. OnStartup points native and managed library loading at the architecture folder beside the
 * executable, so it should run before such libraries are loaded.
 */
using DrameNix.Contracts;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DrameNix.Common.Components.Core
{
    public class AssemblyService : IAssemblyService
    {
        /// <summary>
        /// Decrypted product version with any '-' suffix kept, or null when the decrypted setting
        /// is null or whitespace.
        /// </summary>
        private readonly string _productVersionString;
        private readonly Version _productVersionObject;
        private readonly string _debugArVersion;
        private bool _isSquirrel;
        private bool _isMsiPerUser;

        /// <summary>
        /// Win32 call that adds a folder to the search path used by native DLL loads made after it.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SetDllDirectory(string path);

        public AssemblyService(IAppSettingsService appSettingsService)
        {
            var encProductVersion = appSettingsService.Get(StringAppSetting.ProductVersion);
            // Only a null setting is replaced here, and an empty string passes through unchanged,
            // so decryption never receives null.
            if (string.IsNullOrEmpty(encProductVersion) && encProductVersion == null)
            {
                encProductVersion = string.Empty;
            }
            var productVersion = Crypto.Encryption.DecryptBase64String(encProductVersion, "At Assembly Service getting product version");
            _productVersionString = !string.IsNullOrWhiteSpace(productVersion) ? productVersion : null;

            if (_productVersionString != null)
            {
                // For "5.2.1-beta" the index is 5 and "5.2.1" is parsed; with no '-' the whole
                // string is parsed, and a failed parse leaves the field null.
                var infoIndex = _productVersionString.IndexOf('-');
                var cutOffIndex = infoIndex == -1 ? _productVersionString.Length : infoIndex;
                Version.TryParse(_productVersionString.Substring(0, cutOffIndex), out _productVersionObject);
            }
            _isSquirrel = appSettingsService.Get(BooleanAppSetting.IsSquirrel) ?? false;
            _isMsiPerUser = appSettingsService.Get(BooleanAppSetting.IsMsiPerUser) ?? false;
        }

        /// <summary>
        /// Get the calculated string semantic version of the built .NET assembly.
        /// </summary>
        /// <returns>
        /// The built assembly version string.
        /// </returns>
        public string GetBuildInformationalVersion() => Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;

        /// <summary>
        /// Get the string semantic version of the product release version.
        /// </summary>
        /// <returns>
        /// The assembly version string.
        /// </returns>
        public string GetProductVersion()
        {
            return !string.IsNullOrWhiteSpace(_productVersionString) ? _productVersionString : null;
        }

        /// <summary>
        /// Gets the product version number, falling back to the file version of the executing assembly.
        /// </summary>
        /// <returns><see cref="string"/></returns>
        public string GetArVersion()
        {
            return _productVersionObject?.ToString()
                ?? _debugArVersion ?? Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyFileVersionAttribute>().Version;
        }

        /// <summary>
        /// Returns the product string with its suffix, such as "5.2.1-beta", or else the built
        /// assembly's version.
        /// </summary>
        public string GetAssemblyVersion() => GetProductVersion() ?? Assembly.GetExecutingAssembly().GetName().Version.ToString();
        
        /// <summary>
        /// The relative path is resolved against the current working directory, not the
        /// executable's folder.
        /// </summary>
        public string GetNativeAppBridgeVersion() => FileVersionInfo.GetVersionInfo(@"x64/NativeAppBridge.dll").FileVersion;

        public string GetLocation() => Environment.ProcessPath;

        public string GetLoginVersion()
        {
            var assemblyVersion = _productVersionObject ?? Assembly.GetExecutingAssembly().GetName().Version;

            // With product version 5.2.1 on an MSI per-user install this yields the prefix,
            // "v5.2.1" and "a"; a Squirrel install leaves a trailing space.
            return $"DORBEDEX v{assemblyVersion} {GetInstallTypeSuffix()}";
        }
        public string GetInstallTypeSuffix()
        {
            // Squirrel is checked first, so it wins when both flags are set; neither flag gives
            // "m".
            if (_isSquirrel)
            {
                return string.Empty;
            }
            if (_isMsiPerUser)
            {
                return "a";
            }

            return "m";
        }

        public Version GetAssemblyVersionObject() => GetProductVersionObject() ?? GetBuildVersionObject();

        public Version GetProductVersionObject() => _productVersionObject;

        public Version GetBuildVersionObject() => Assembly.GetExecutingAssembly().GetName().Version;

        public string GetGitHash()
        {
            var versionInfo = GetBuildInformationalVersion();

            // "1.4.0+9f3c2d" yields "9f3c2d"; only the segment between the first and any second
            // '+' is kept, and a string without '+' gives "N/A".
            var plusIndex = versionInfo.Contains('+') ? versionInfo.Split(new char[] { '+' })[1] : null;

            return !string.IsNullOrWhiteSpace(plusIndex) ? plusIndex : "N/A";
        }

        /// <summary>
        /// Requires the assembly to carry this attribute, since an empty array makes the [0] index
        /// throw; GetCompany has the same requirement.
        /// </summary>
        public string GetCopyright() => ((AssemblyCopyrightAttribute)Assembly.GetExecutingAssembly()
                                                               .GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;

        public string GetCompany()
        {
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
            AssemblyCompanyAttribute companyAttribute = (AssemblyCompanyAttribute)attributes[0];
            return companyAttribute.Company;
        }

        public void OnStartup()
        {
            var exeLoc = Path
                            .GetDirectoryName(GetLocation());

            var libLoc = Path
                         .Combine(exeLoc, IntPtr.Size == 8 ? "x64" : "x86");

            SetDllDirectory(libLoc);

            // Runs only when normal managed resolution fails and probes "<simple name>.dll" in the
            // same folder; returning null lets the original load failure stand, and each OnStartup
            // call adds another handler.
            AppDomain.CurrentDomain.AssemblyResolve += (s, args) =>
            {
                var assemblyPath = Path.Combine(libLoc,
                    new AssemblyName(args.Name).Name) + ".dll";

                try
                {
                    return Assembly.LoadFrom(assemblyPath);
                }
                catch (Exception)
                {
                    return null;
                }
            };
        }
    }
}
