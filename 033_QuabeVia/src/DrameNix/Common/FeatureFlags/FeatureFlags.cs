/*
 * Decides whether features are on by matching the requested EnabledFeatures values against the
 * comma-separated FEATURE_FLAGS environment variable. The variable is read and parsed again on
 * every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Components.Logging;

namespace DrameNix.Common.FeatureFlags
{
    public class FeatureFlags
    {
        /// <summary>
        /// Returns true if at least one requested flag appears in the environment list. An empty
        /// request logs a warning and returns false, and an unset variable also gives false.
        /// </summary>
        public static bool IsFeatureEnabled(params EnabledFeatures[] featureFlags)
        {
            if (!featureFlags.Any())
            {
                LogService.Instance.Warn("parameter featureFlags is empty");
                return false;
            }

            if (!GetEnvironmentDefinedFeatureFlags(out List<EnabledFeatures> enabledFeatures))
            {
                return false;
            }

            return featureFlags.Any(featureFlag => enabledFeatures.Contains(featureFlag));
        }

        private static bool GetEnvironmentDefinedFeatureFlags(out List<EnabledFeatures> enabledFeatures)
        {
            enabledFeatures = new List<EnabledFeatures>();

            var fromDelimitedList = Environment.GetEnvironmentVariable("FEATURE_FLAGS");
            if (fromDelimitedList == null)
            {
                LogService.Instance.Debug("Environment variable 'FEATURE_FLAGS' is not set");
                return false;
            }

            var individualFlags = fromDelimitedList.Split(',');
            foreach (var featureFlag in individualFlags)
            {
                // Hyphens are removed and surrounding spaces trimmed before a case-insensitive
                // parse, so " some-flag" is parsed as "someflag". Entries that don't parse are
                // logged and skipped without failing the rest of the list.
                var formattedFlag = featureFlag.Replace("-", "").Trim(' ');
                if (Enum.TryParse(formattedFlag, true, out EnabledFeatures flag))
                {
                    enabledFeatures.Add(flag);
                }
                else
                {
                    LogService.Instance.Debug(
                        $"Could not parse {formattedFlag}, to type {nameof(EnabledFeatures)}");
                }
            }

            return true;
        }
    }
}
