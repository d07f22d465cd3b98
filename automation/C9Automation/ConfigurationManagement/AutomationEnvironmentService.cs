/*
 * Derives the test environment and service URLs from one space-separated startup argument string.
 * The constructor immediately runs ComputeEnv, which parses the rest URL from the -r flag, so
 * construction fails when that flag and an absolute URL are missing. The portal URL comes from the
 * -b flag, or else it is rebuilt from the rest URL's host. Each URL is cached in a field after its
 * first successful parse. UserSetTargetDirectory finds the folder that holds user-set files by
 * probing fixed paths under the working directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using UserSetType = C9Automation.Configuration.UserSetType;

namespace C9Automation.ConfigurationManagement
{
    public class AutomationEnvironmentService
    {
        private readonly string _startArgs;
        private readonly UserSetType _userSetType;
        /// <summary>
        /// These caches are filled through the out parameters of Uri.TryCreate. A failed TryCreate
        /// leaves them null, so the next call parses again.
        /// </summary>
        private Uri _portalUrl;
        private Uri _restUrl;

        private AutomationEnvironment Environment { get; set; }

        public AutomationEnvironmentService(
            string startArgs,
            UserSetType userSetType)
        {
            _startArgs = startArgs;
            _userSetType = userSetType;
            // Runs last so the fields it reads are already set. It throws when no rest URL is
            // present.
            ComputeEnv();
        }

        public AutomationEnvironment ReadOnlyEnv => Environment;

        public UserSetType ReadOnlyUserSetType => _userSetType;

        public Uri BuildPortalUrl()
        {
            // Returns the cached value when an earlier call already built it.
            if (!string.IsNullOrEmpty(_portalUrl?.ToString()))
            {
                return _portalUrl;
            }

            var startArgs = _startArgs.Split(' ').ToList();
            var contains = startArgs.Contains(@"--processStart");
            // When the argument string contains the --processStart token, the flags are expected
            // with a leading double quote, so the token searched for is a double quote followed by
            // -b instead of plain -b.
            var indexBearer = contains ? startArgs.IndexOf("\"-b") : startArgs.IndexOf("-b");

            if (indexBearer > -1)
            {
                // The URL is the token directly after the flag, so flag and value must be
                // separated by exactly one space. A second space yields an empty token, which
                // fails the check below.
                var uriString = startArgs[indexBearer + 1];
                if (!string.IsNullOrEmpty(uriString) && Uri.TryCreate(uriString, UriKind.Absolute, out _portalUrl))
                {
                    return _portalUrl;
                }
            }

            // Fallback when no usable -b value exists: the portal host is derived from the rest
            // URL.
            var indexRest = contains ? startArgs.IndexOf("\"-r") : startArgs.IndexOf("-r");
            if (indexRest > -1)
            {
                var strRestUri = startArgs[indexRest + 1];
                if (!string.IsNullOrEmpty(strRestUri) && Uri.TryCreate(strRestUri, UriKind.Absolute, out _portalUrl))
                {
                    var myUri = _portalUrl.ToString();
                    var rgx = new Regex(@"https://([\w\d/.-]+).tradevoice.example");
                    var matches = rgx.Match(myUri);
                    if (!string.IsNullOrEmpty(matches.Groups[1].Value))
                    {
                        var caputred = matches.Groups[1].Value.Replace("rest", "");
                        _portalUrl = new Uri("https://portal" + caputred + ".tradevoice.example");
                        return _portalUrl;
                    }
                }
            }

            // Reached when neither flag yields a URL, or when the rest host does not match the
            // pattern.
            throw new ArgumentNullException(_startArgs, "Require rest or bearer url to be present in startArgs");
        }

        /// <summary>
        /// Uses the same token lookup as the rest fallback above, but returns the rest URL
        /// unchanged and caches it in _restUrl.
        /// </summary>
        public Uri GetRestUrl()
        {
            if (!string.IsNullOrEmpty(_restUrl?.ToString()))
            {
                return _restUrl;
            }

            var startArgs = _startArgs.Split(' ').ToList();
            var contains = startArgs.Contains(@"--processStart");
            var indexRest = contains ? startArgs.IndexOf("\"-r") : startArgs.IndexOf("-r");

            if (indexRest > -1)
            {
                var strRestUri = startArgs[indexRest + 1];
                if (!string.IsNullOrEmpty(strRestUri) && Uri.TryCreate(strRestUri, UriKind.Absolute, out _restUrl))
                {
                    return _restUrl;
                }
            }
            throw new ArgumentNullException(_startArgs, "Require rest url to be present in startArgs");
        }

        /// <summary>
        /// Probes three folders under the current working directory in a fixed order and returns
        /// the first one that exists. A folder earlier in the list wins when several are present,
        /// and the method throws if none exists.
        /// </summary>
        public string UserSetTargetDirectory()
        {
            string finalTargetPath;
            var primaryTargetPath = Path.Combine(System.Environment.CurrentDirectory, "ConfigurationManagement", "UserSets");
            var secondTargetPath = Path.Combine(System.Environment.CurrentDirectory, "config", "c9_automation_api_settings");
            var releaseTargetPath = Path.Combine(System.Environment.CurrentDirectory, "build", "bin", "Debug", "ConfigurationManagement", "UserSets");

            if (Directory.Exists(primaryTargetPath))
            {
                finalTargetPath = primaryTargetPath;
            }
            else if (Directory.Exists(secondTargetPath))
            {
                finalTargetPath = secondTargetPath;
            }
            else if (Directory.Exists(releaseTargetPath))
            {
                finalTargetPath = releaseTargetPath;
            }
            else
            {
                throw new Exception("User set base directory could not be found");
            }

            return finalTargetPath;
        }

        /// <summary>
        /// Maps the configured user set type to a folder name. Any value outside the four listed
        /// cases throws.
        /// </summary>
        private string GetUserSetTypeDirectory()
        {
            switch (_userSetType)
            {
                case UserSetType.C2c:
                    return "C2c";

                case UserSetType.Cdt:
                    return "Cdt";

                case UserSetType.Trader:
                    return "Trader";

                case UserSetType.Manual:
                    return "Manual";
                default:
                    throw new Exception("User set target directory has not been provided");
            }
        }

        /// <summary>
        /// Picks the environment by substring match on the rest URL's text. The first matching case
        /// wins, and a URL that matches none of them is treated as Prod.
        /// </summary>
        private void ComputeEnv()
        {
            var uriRestUrl = GetRestUrl().ToString();
            switch (uriRestUrl)
            {
                case var contains when contains.Contains("dev1"):
                    Environment = AutomationEnvironment.Dev1;
                    break;

                case var contains when contains.Contains("dev2"):
                    Environment = AutomationEnvironment.Dev2;
                    break;

                // Checked before dev3 because a URL containing dev300 also contains dev3. With the
                // order reversed, it would be classified as Dev3.
                case var contains when contains.Contains("dev300"):
                    Environment = AutomationEnvironment.Dev300;
                    break;

                case var contains when contains.Contains("dev3"):
                    Environment = AutomationEnvironment.Dev3;
                    break;

                case var contains when contains.Contains("dev4"):
                    Environment = AutomationEnvironment.Dev4;
                    break;

                case var contains when contains.Contains("qa1"):
                    Environment = AutomationEnvironment.Qa1;
                    break;

                case var contains when contains.Contains("qa2"):
                    Environment = AutomationEnvironment.Qa2;
                    break;

                case var contains when contains.Contains("qa3"):
                    Environment = AutomationEnvironment.Qa3;
                    break;

                default:
                    Environment = AutomationEnvironment.Prod;
                    break;
            }
        }
    }
}
