namespace DrameNix.Common.FeatureFlags
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Components.Logging;

    public class FeatureFlags
    {
        #region Public methods

        /// <summary>
        /// Checks if features are enabled using the enum EnabledFeatures
        /// </summary>
        /// <param name="featureFlags">Enabled features</param>
        /// <returns>True/False depending if any of the feature flags passed as a parameter are enabled</returns>
        public static bool IsFeatureEnabled(params EnabledFeatures[] featureFlags)
        {
            // An empty call, such as params with no arguments, logs a warning and counts as
            // disabled.
            if (!featureFlags.Any())
            {
                LogService.Instance.Warn($"parameter {nameof(featureFlags)} is empty");
                return false;
            }

            // List of enabled feature flags defined by the environment variable FEATURE_FLAGS=[feature1, feature2...]
            if (!GetEnvironmentDefinedFeatureFlags(out List<EnabledFeatures> enabledFeatures))
            {
                return false;
            }

            // Returns true when at least one of the requested flags is enabled, not all of them.
            return featureFlags
                .Select(featureFlag =>
                {
                    return enabledFeatures.Contains(featureFlag);
                })
                .Any(isEnabled => isEnabled);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Environment variable 'FEATURE_FLAGS' contains a comma separated list of features to enable e.g. FEATURE_FLAGS=foo,bar
        /// </summary>
        /// <returns>Returns a list of features enabled by the environment variable</returns>
        private static bool GetEnvironmentDefinedFeatureFlags(out List<EnabledFeatures> enabledFeatures)
        {
            enabledFeatures = new List<EnabledFeatures>();
            // A missing variable disables every feature; a set but empty variable returns true
            // with an empty list, which also enables nothing.
            var variable = Environment.GetEnvironmentVariable("FEATURE_FLAGS");
            if (variable == null)
            {
                // Environment variables are only set during debug or if they specifically set up in their environment
                LogService.Instance.Debug("Environment variable 'FEATURE_FLAGS' is not set");
                return false;
            }

            var multipleFlags = variable.Split(',');

            foreach (var featureFlag in multipleFlags)
            {
                // Remove hyphens and spaces from variables and use comma to delimit them.
                var preProcessedFeatureFlag = featureFlag.Replace("-", "").Trim(' ');
                // Matching ignores case; unknown names are logged and skipped instead of failing
                // the whole list.
                if (Enum.TryParse(preProcessedFeatureFlag, true, out EnabledFeatures parsedFeature))
                {
                    enabledFeatures.Add(parsedFeature);
                    continue;
                }

                // Expecting FeatureFlag Enum to contain declarations of all features to deploy
                LogService.Instance.Debug($"Could not parse {preProcessedFeatureFlag}, to type {nameof(EnabledFeatures)}");
            }

            return true;
        }
        #endregion
    }
}
