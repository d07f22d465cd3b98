/*
 * Loads one JSON settings file the first time ConfigurationService is used and binds its sections
 * into static properties: environment, trader launch settings, window mode, user set type, and
 * lists of API keys, OAuth, portal and trader credentials. The lookup methods filter those lists
 * by the Environment of an EnvironmentConfig, usually the static one, and throw when nothing
 * matches. Static initializers run top to bottom, so the configuration root must load before any
 * parser runs. The environment parser rewrites the user set type and trader settings, so it must
 * run after TraderConfig exists. The class also locates the trader executable and builds its
 * command-line arguments.
 */
using C9Automation.BackEndApis;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace C9Automation.Configuration
{
    /// <summary>
    /// One entry of the "ApiKeys" configuration array; GetApiKeyPair matches an entry only when
    /// Environment, ApiName and FirmId all agree.
    /// </summary>
    public class ApiKeyDefinition
    {
        public Environment Environment { get; set; }

        public string ApiName { get; set; } = string.Empty;

        /// <summary>
        /// Strings start empty, so a key left out of a JSON entry stays an empty string after
        /// binding rather than null.
        /// </summary>
        public string ApiKey { get; set; } = string.Empty;

        public string Secret { get; set; } = string.Empty;

        /// <summary>
        /// An entry without FirmId binds as 0, so it only matches lookups for firm 0.
        /// </summary>
        public long FirmId { get; set; }
    }

    /// <summary>
    /// Service for reading application settings from c9.automation.config.json file
    /// </summary>
    public static class ConfigurationService
    {
        /// <summary>
        /// Must stay the first static initializer: the properties below pass it to their parsers in
        /// declaration order and would receive null if it came later.
        /// </summary>
        private static readonly Microsoft.Extensions.Configuration.IConfigurationRoot ConfigurationRoot = LoadConfigurationJson();

        /// <summary>
        /// Set here from the "UserSetType" section and set again from the same section while
        /// EnvironmentConfig is parsed.
        /// </summary>
        public static UserSetType UserSetType { get; set; } = ParseUserSetType(ConfigurationRoot);

        /// <summary>
        /// Must be initialized before EnvironmentConfig below, because that parser writes
        /// TraderExePath and StartupArgs into this instance.
        /// </summary>
        public static TraderConfig TraderConfig { get; set; } = ParseTraderConfig(ConfigurationRoot);

        public static C9UIAutomation.Constants.WindowMode WindowMode { get; set; } = ParseWindowMode(ConfigurationRoot);

        /// <summary>
        /// Public setter: GetApiKeyPair(apiName, firmId), GetStartArgs and
        /// BuildStartArgs(startArgs) read whichever instance is current when they run.
        /// </summary>
        public static EnvironmentConfig EnvironmentConfig { get; set; } = ParseEnvironmentConfig(ConfigurationRoot);

        public static List<ApiKeyDefinition> ApiKeyDefinitions { get; private set; } = ParseApiKeyDefinitions(ConfigurationRoot);

        /// <summary>
        /// Private, so OAuth definitions are reached only through GetOAuthCredentials, which
        /// requires exactly one match.
        /// </summary>
        private static List<OAuthCredentialsDefinition> OAuthCredentialsDefinitions { get; set; } = ParseOAuthCredentialsDefinitions(ConfigurationRoot);

        public static List<PortalCredentials> PortalCredentials { get; private set; } = ParsePortalCredentials(ConfigurationRoot);

        public static List<TraderCredentials> TraderCredentials { get; private set; } = ParseTraderCredentials(ConfigurationRoot);

        /// <summary>
        /// Gets back end api key pair for a given api key name.
        /// </summary>
        /// <param name="apiName">The api key name.</param>
        /// <returns>The JWT and secret from the environment set to <see cref="EnvironmentConfig"/>.</returns>
        /// <exception cref="Exception">Thrown when no api key is found.</exception>
        public static ApiKeyPair GetApiKeyPair(string apiName, long firmId)
        {
            return GetApiKeyPair(EnvironmentConfig, apiName, firmId);
        }

        /// <summary>
        /// Gets back end api key pair for a given api key name.
        /// </summary>
        /// <param name="environmentConfig">The environment config to get the JWT and secret from.</param>
        /// <param name="apiName">The api key name.</param>
        /// <returns>The JWT and secret from the environment.</returns>
        /// <exception cref="Exception">Thrown when no api key is found.</exception>
        public static ApiKeyPair GetApiKeyPair(EnvironmentConfig environmentConfig, string apiName, long firmId)
        {
            // When several entries match, the first in file order is used without complaint,
            // unlike the OAuth and portal lookups, which reject duplicates.
            ApiKeyDefinition apiKeyDefinition = ApiKeyDefinitions.FirstOrDefault(
                s => s.Environment == environmentConfig.Environment &&
                s.ApiName == apiName && s.FirmId == firmId);
            if (apiKeyDefinition == null)
            {
                throw new Exception($"Could not find api key for api {apiName} on {environmentConfig.Environment} for firm {firmId}");
            }

            return new ApiKeyPair(apiKeyDefinition.ApiKey, apiKeyDefinition.Secret);
        }

        /// <summary>
        /// Gets back end oauth credentials from the environment.
        /// </summary>
        /// <returns>The OAuth Id and Secret.</returns>
        /// <exception cref="Exception">Thrown if configuration is not right.</exception>
        public static OAuthCredentials GetOAuthCredentials(EnvironmentConfig environmentConfig, string apiName)
        {
            // Matches on ApiName and environment only; the firm plays no part here.
            List<OAuthCredentialsDefinition> credentialsList = OAuthCredentialsDefinitions.FindAll(credentials => credentials.ApiName == apiName && credentials.Environment == environmentConfig.Environment);
            if (credentialsList.Count == 0)
            {
                throw new Exception("Cannot find OAuthCredentials for api " + apiName + " on " + environmentConfig.Environment);
            }
            else if (credentialsList.Count > 1)
            {
                throw new Exception("More than one OAuthCredentials found for api " + apiName + " on " + environmentConfig.Environment);
            }

            // Only Region falls back to the environment's ApiUrl region. BlueGreen and Port come
            // from the matched definition alone, so an omitted Port is 0 and an omitted BlueGreen
            // is null.
            ApiSettings apiSettings = new ApiSettings
            {
                Protocol = "https",                                 // OAuth url always uses https.
                ApiName = "authorizationservice",                   // OAuth url always uses authorizationservice.
                BlueGreen = credentialsList[0].BlueGreen,           // Allow per api override
                Region = credentialsList[0].Region ?? environmentConfig.ApiUrl.Region,         // Allow per api override
                Environment = credentialsList[0].Environment,       // Allow per api override
                Port = credentialsList[0].Port,                     // Allow per api override
                BaseUrl = environmentConfig.BaseUrl                 // The one address of every api when set
            };

            return new OAuthCredentials(apiSettings, credentialsList[0].Id, credentialsList[0].Secret, credentialsList[0].Scope);
        }

        /// <summary>
        /// Gets portal credentials from the environment.
        /// </summary>
        /// <returns>Portal credentials.</returns>
        /// <exception cref="Exception">Thrown if environment is not set correctly.</exception>
        public static PortalCredentials GetPortalCredentials(EnvironmentConfig environmentConfig)
        {
            // Exactly one entry per environment is required; both zero and several matches throw.
            List<PortalCredentials> portalCredentialsList = PortalCredentials.FindAll(credentials => credentials.Environment == environmentConfig.Environment);
            if (portalCredentialsList.Count == 0)
            {
                throw new Exception($"Cannot find PortalCredentials for environment {environmentConfig.Environment}");
            }
            else if (portalCredentialsList.Count > 1)
            {
                throw new Exception($"More than one PortalCredentials found for environment {environmentConfig.Environment}");
            }

            return portalCredentialsList[0];
        }

        public static List<TraderCredentials> GetTraderCredentials(EnvironmentConfig environmentConfig, long firmId)
        {
            // Unlike the other lookups, several matches are allowed and all are returned in file
            // order; only an empty result throws.
            List<TraderCredentials> traderCredentialsList = TraderCredentials.FindAll(credentials => credentials.Environment == environmentConfig.Environment && credentials.FirmId == firmId); // filter based on environment and firmId.
            if (traderCredentialsList.Count == 0)
            {
                throw new Exception($"Cannot find TraderCredentials for environment {environmentConfig.Environment}");
            }

            return traderCredentialsList;
        }

        /// <summary>
        /// Get Trader Executable Path
        /// </summary>
        /// <returns>Trader executable path</returns>
        public static string GetDrameNixExePath()
        {
            // Stays empty when none of the candidate files exists, so the caller gets an empty
            // string rather than an exception.
            string result = string.Empty;

            string exeName = "DrameNix.exe";
            // 1. Check with current directory.
            // In Cli Prod RunAutomation command, exe is installed in current directory.
            string prodCommandExePath = System.IO.Path.Combine(System.Environment.CurrentDirectory, exeName);
            // Lowest priority: any later candidate that exists overwrites this result.
            if (System.IO.File.Exists(prodCommandExePath))
            {
                result = prodCommandExePath;
            }

            // Each candidate that exists overwrites result, so the last one found wins. Within
            // each pass the order is the build folder, the folder four levels up, then the
            // configured path. Example: if only build\bin\Release and build\bin\Debug under the
            // current directory hold the exe, the Debug path is returned. If the configured
            // TraderExePath exists, it always wins because it is checked last in both passes.
            foreach (var item in new[] { "Release", "Debug" })
            {
                // 2. Check for current clone folder.
                // Check in Debug and Release folders.
                // If match is found in release folder, it will be over written by debug.

                string currentdirectoryExePath = System.IO.Path.Combine(System.Environment.CurrentDirectory, "build", "bin", item, exeName);
                if (System.IO.File.Exists(currentdirectoryExePath))
                {
                    result = currentdirectoryExePath;
                }

                // 3. Check for build folder when running from vs.
                string vsBuildExePath = System.IO.Path.Combine(System.Environment.CurrentDirectory, @"..\..\..\..", "build", "bin", item, exeName);
                // Four parent levels above the current directory; when both exist for the same
                // configuration, this path overrides the current-directory build path.
                if (System.IO.File.Exists(vsBuildExePath))
                {
                    result = vsBuildExePath;
                }

                // 4. Check from config file.
                string exePath = TraderConfig.TraderExePath;
                // With the default empty TraderExePath, File.Exists returns false, so an unset
                // path never replaces a build that was found.
                if (System.IO.File.Exists(exePath))
                {
                    result = exePath;
                }
            }

            return result;
        }

        public static string GetStartArgs(EnvironmentConfig environmentConfig)
        {
            // Uses TraderConfig.StartupArgs as last written during initialization, "-a -n -x -j"
            // unless the file sets StartupArgs.
            return BuildStartArgs(environmentConfig, TraderConfig.StartupArgs);
        }

        /// <summary>
        /// Building start args for given environment - startArgs + environment URL.
        /// </summary>
        /// <param name="environmentConfig">The EnvironmentConfig.</param>
        /// <param name="startArgs">Additional args.</param>
        /// <returns>The start args + environment URL.</returns>
        public static string BuildStartArgs(EnvironmentConfig environmentConfig, string startArgs)
        {
            StringBuilder result = new StringBuilder(startArgs);

            result.Append(" -r https://rest");
            // A null BlueGreen leaves the host label as plain "rest".
            if (environmentConfig.RestUrl.BlueGreen != null)
            {
                result.Append("-" + environmentConfig.RestUrl.BlueGreen.ToLower());
            }

            // Region is optional; when set, its enum name in lower case becomes the next host
            // label.
            if (environmentConfig.RestUrl.Region.HasValue)
            {
                result.Append("." + environmentConfig.RestUrl.Region.ToString().ToLower());
            }

            // The environment label is always added; GetEnvironmentFromStartArgs later looks for
            // this label directly before the domain.
            result.Append("." + environmentConfig.Environment.ToString().ToLower());
            result.Append(".tradingplatform.example");

            return result.ToString();
        }

        /// <summary>
        /// Build <see cref="string"/> with start args and environment configuration values.
        /// </summary>
        /// <param name="startArgs">Arguments passed to <see cref="TraderConfig.StartupArgs"/>.</param>
        /// <returns>The start args + environment URL.</returns>
        public static string BuildStartArgs(string startArgs)
        {
            return BuildStartArgs(EnvironmentConfig, startArgs);
        }

        private static UserSetType ParseUserSetType(Microsoft.Extensions.Configuration.IConfigurationRoot configurationRoot)
        {
            var userSetTypeSection = configurationRoot.GetSection("UserSetType");
            if (!userSetTypeSection.Exists())
            {
                // A missing section gives NoSelection rather than failing.
                return UserSetType.NoSelection;
            }

            return userSetTypeSection.Get<UserSetType>();
        }

        private static TraderConfig ParseTraderConfig(Microsoft.Extensions.Configuration.IConfigurationRoot configurationRoot)
        {
            // Starts from empty strings, so a missing TraderExePath leaves "".
            var result = new TraderConfig();

            var traderExePathSection = configurationRoot.GetSection("TraderExePath");
            if (traderExePathSection.Exists())
            {
                result.TraderExePath = traderExePathSection.Get<string>();
            }

            var startupArgsSection = configurationRoot.GetSection("StartupArgs");
            // Both the fallback and any configured value pass through the StartupArgs setter,
            // which throws on " -u " or " -p ". An exception here fails the static initialization
            // of ConfigurationService.
            result.StartupArgs = startupArgsSection.Exists() ? startupArgsSection.Get<string>() :
                "-a -n -x -j";
          
            return result;
        }

        private static C9UIAutomation.Constants.WindowMode ParseWindowMode(Microsoft.Extensions.Configuration.IConfigurationRoot configurationRoot)
        {
            var windowModeSection = configurationRoot.GetSection("WindowMode");
            if (!windowModeSection.Exists())
            {
                // A missing section gives WindowMode.Default.
                return C9UIAutomation.Constants.WindowMode.Default;
            }

            return windowModeSection.Get<C9UIAutomation.Constants.WindowMode>();
        }

        private static EnvironmentConfig ParseEnvironmentConfig(Microsoft.Extensions.Configuration.IConfigurationRoot configurationRoot)
        {
            // Fallback when the section is absent: the default Environment value, RestUrl and
            // ApiUrl objects with null slot and region, and a null BaseUrl. BuildStartArgs can
            // still dereference RestUrl in that case.
            var result = new EnvironmentConfig();

            var userSetTypeSection = configurationRoot.GetSection("UserSetType");
            // Overwrites the UserSetType property set earlier in static initialization; it reads
            // the same section, so both paths give the same value.
            UserSetType = userSetTypeSection.Exists() ? userSetTypeSection.Get<UserSetType>() : UserSetType.NoSelection;  // Enum default starts at NoSelection at 0

            var traderExePathSection = configurationRoot.GetSection("TraderExePath");
            if (traderExePathSection.Exists())
            {
                // Writes into the TraderConfig instance created by ParseTraderConfig, which relies
                // on TraderConfig being declared above EnvironmentConfig.
                TraderConfig.TraderExePath = traderExePathSection.Get<string>();
            }

            var envSection = configurationRoot.GetSection("EnvironmentConfig");
            if (envSection.Exists())
            {
                result = envSection.Get<EnvironmentConfig>();
            }

            var startupArgsSection = configurationRoot.GetSection("StartupArgs");
            // Repeats ParseTraderConfig's default and goes through the same setter check.
            TraderConfig.StartupArgs = startupArgsSection.Exists() ? startupArgsSection.Get<string>() :
                "-a -n -x -j";

            return result;
        }

        private static List<ApiKeyDefinition> ParseApiKeyDefinitions(Microsoft.Extensions.Configuration.IConfigurationRoot configurationRoot)
        {
            var apiKeysSection = configurationRoot.GetSection("ApiKeys");
            if (!apiKeysSection.Exists())
            {
                // An absent section yields an empty list rather than null, so FirstOrDefault and
                // FindAll in the lookups find nothing instead of failing; the three parsers below
                // follow the same rule.
                return new List<ApiKeyDefinition>();
            }

            return apiKeysSection.Get<List<ApiKeyDefinition>>();
        }

        private static List<OAuthCredentialsDefinition> ParseOAuthCredentialsDefinitions(Microsoft.Extensions.Configuration.IConfigurationRoot configurationRoot)
        {
            var oauthCredentialsSection = configurationRoot.GetSection("OAuthCredentials");
            if (!oauthCredentialsSection.Exists())
            {
                return new List<OAuthCredentialsDefinition>();
            }

            return oauthCredentialsSection.Get<List<OAuthCredentialsDefinition>>();
        }

        private static List<PortalCredentials> ParsePortalCredentials(Microsoft.Extensions.Configuration.IConfigurationRoot configurationRoot)
        {
            var portalCredentialsSection = configurationRoot.GetSection("PortalCredentials");
            if (!portalCredentialsSection.Exists())
            {
                return new List<PortalCredentials>();
            }

            return portalCredentialsSection.Get<List<PortalCredentials>>();
        }

        private static List<TraderCredentials> ParseTraderCredentials(Microsoft.Extensions.Configuration.IConfigurationRoot configurationRoot)
        {
            var traderCredentialsSection = configurationRoot.GetSection("TraderCredentials");
            if (!traderCredentialsSection.Exists())
            {
                return new List<TraderCredentials>();
            }

            return traderCredentialsSection.Get<List<TraderCredentials>>();
        }

        /// <summary>
        /// Returns a configuration root for the c9.automation.config.json found under the current directory
        /// </summary>
        /// <returns><see cref="Microsoft.Extensions.Configuration.IConfigurationRoot"/>.</returns>
        private static Microsoft.Extensions.Configuration.IConfigurationRoot LoadConfigurationJson()
        {
            var configurationBuilder = new Microsoft.Extensions.Configuration.ConfigurationBuilder();

            string configPath = System.IO.Path.Combine(System.Environment.CurrentDirectory, "config");
            string debugPath = System.IO.Path.Combine(System.Environment.CurrentDirectory, "build", "bin", "Debug");
            // Search order is the config subfolder, then build\bin\Debug, then the current
            // directory; the first folder holding the file becomes the base path.
            if (System.IO.File.Exists(System.IO.Path.Combine(configPath, "c9.automation.config.json")))
            {
                configurationBuilder.SetBasePath(configPath);
            }
            else if (System.IO.File.Exists(System.IO.Path.Combine(debugPath, "c9.automation.config.json")))
            {
                configurationBuilder.SetBasePath(debugPath);
            }
            else if (System.IO.File.Exists(System.IO.Path.Combine(System.Environment.CurrentDirectory, "c9.automation.config.json")))
            {
                configurationBuilder.SetBasePath(System.Environment.CurrentDirectory);
            }
            else
            {
                // Thrown during static initialization, so the first use of ConfigurationService
                // surfaces it wrapped in a TypeInitializationException, and later uses of the
                // class fail as well.
                throw new Exception("Configuration file not found");
            }

            // Resolved against the base path chosen above.
            configurationBuilder.AddJsonFile("c9.automation.config.json");

            return configurationBuilder.Build();
        }
    }
}
