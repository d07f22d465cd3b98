/*
 * Provides two attached properties that set a FrameworkElement's Visibility from feature flags.
 * IsFeatureEnabled shows the element when the flag is enabled, and NegateEnabledFeature shows it
 * when the flag is not. Each property-changed callback constructs an instance whose constructor
 * does all the work, checking FeatureFlags.IsFeatureEnabled once, at the moment the value changes.
 * Later changes to the enabled features do not update the element, and when both properties are
 * set on one element, whichever changed last decides its visibility.
 */
using System.Windows;

namespace DrameNix.Common.FeatureFlags
{
    public class FeatureFlagSetVisibilityBehavior
    {
        #region Public properties

        /// <summary>
        /// WPF only calls the callback when the value actually changes, so assigning None, the
        /// default, leaves Visibility untouched.
        /// </summary>
        public static readonly DependencyProperty IsFeatureEnabledProperty = DependencyProperty.RegisterAttached("IsFeatureEnabled", typeof(EnabledFeatures), typeof(FeatureFlagSetVisibilityBehavior),
            new PropertyMetadata(EnabledFeatures.None, (o, args) => new FeatureFlagSetVisibilityBehavior(o, (EnabledFeatures)args.NewValue, false)));

        public static readonly DependencyProperty NegateEnabledFeatureProperty = DependencyProperty.RegisterAttached("NegateEnabledFeature", typeof(EnabledFeatures), typeof(FeatureFlagSetVisibilityBehavior),
            new PropertyMetadata(EnabledFeatures.None, (o, args) => new FeatureFlagSetVisibilityBehavior(o, (EnabledFeatures)args.NewValue, true)));

        public EnabledFeatures IsFeatureEnabled { get; set; }

        public EnabledFeatures NegateEnabledFeature { get; set; }
        #endregion

        #region Get/Set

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
        #endregion

        #region Constructors

        /// <summary>
        /// The sender is cast to FrameworkElement, so attaching either property to any other
        /// DependencyObject throws InvalidCastException.
        /// </summary>
        private FeatureFlagSetVisibilityBehavior(object sender, EnabledFeatures featureFlags, bool isNegated)
        {
            var frameworkElement = (FrameworkElement)sender;

            var checkVisibility = FeatureFlags.IsFeatureEnabled(featureFlags) ? Visibility.Visible : Visibility.Collapsed;
            // For example, with the flag enabled a negated element goes from Visible to Collapsed.
            // With the flag disabled, or FEATURE_FLAGS unset, it becomes Visible.
            if (isNegated)
            {
                // Setup logic to hide element if the feature flag is on and visa versa
                checkVisibility = checkVisibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            }

            frameworkElement.Visibility = checkVisibility;
        }
        #endregion
    }
}
