/*
 * Attached properties that show or collapse a WPF element by feature flag. Setting
 * IsFeatureEnabled makes the element visible only when the given flag is enabled, and
 * NegateEnabledFeature does the reverse. Each property's change callback creates a throwaway
 * instance, and that instance's constructor does the work by asking FeatureFlags.IsFeatureEnabled,
 * which reads the FEATURE_FLAGS environment variable. Visibility is computed once, when the
 * property value changes, and is not re-evaluated later.
 */
using System.Windows;

namespace DrameNix.Common.FeatureFlags
{
    public class FeatureFlagSetVisibilityBehavior
    {

        /// <summary>
        /// The change callback fires only when the value differs from the previous one, so
        /// assigning None to a fresh element does nothing and leaves its Visibility untouched.
        /// </summary>
        public static readonly DependencyProperty IsFeatureEnabledProperty =
            DependencyProperty.RegisterAttached("IsFeatureEnabled", typeof(EnabledFeatures),
                typeof(FeatureFlagSetVisibilityBehavior),
                new PropertyMetadata(EnabledFeatures.None,
                    (o, args) =>
                    {
                        _ = new FeatureFlagSetVisibilityBehavior(o, (EnabledFeatures)args.NewValue, false);
                    }));

        public static readonly DependencyProperty NegateEnabledFeatureProperty =
            DependencyProperty.RegisterAttached("NegateEnabledFeature", typeof(EnabledFeatures),
                typeof(FeatureFlagSetVisibilityBehavior),
                new PropertyMetadata(EnabledFeatures.None,
                    (o, args) =>
                    {
                        _ = new FeatureFlagSetVisibilityBehavior(o, (EnabledFeatures)args.NewValue, true);
                    }));

        public EnabledFeatures IsFeatureEnabled { get; set; }

        public EnabledFeatures NegateEnabledFeature { get; set; }

        public static EnabledFeatures GetIsFeatureEnabled(FrameworkElement control)
        {
            return (EnabledFeatures)control.GetValue(IsFeatureEnabledProperty);
        }

        public static void SetIsFeatureEnabled(FrameworkElement control, EnabledFeatures value)
        {
            control.SetValue(IsFeatureEnabledProperty, value);
        }

        public static EnabledFeatures GetNegateEnabledFeature(FrameworkElement control)
        {
            return (EnabledFeatures)control.GetValue(NegateEnabledFeatureProperty);
        }

        public static void SetNegateEnabledFeature(FrameworkElement control, EnabledFeatures value)
        {
            control.SetValue(NegateEnabledFeatureProperty, value);
        }

        private FeatureFlagSetVisibilityBehavior(object sender, EnabledFeatures featureFlags, bool isNegated)
        {
            // The owning object must be a FrameworkElement, because the cast assumes it.
            var control = (FrameworkElement)sender;

            var visibility = FeatureFlags.IsFeatureEnabled(featureFlags) ? Visibility.Visible : Visibility.Collapsed;
            if (isNegated)
            {
                // Example: with FEATURE_FLAGS unset the check returns false, giving Collapsed, and
                // negation turns that into Visible.
                visibility = visibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            }

            control.Visibility = visibility;

        }
    }
}
