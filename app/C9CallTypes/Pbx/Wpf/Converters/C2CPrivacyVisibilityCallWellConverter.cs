/*
 * Turns a call, its UI state and a privacy-allowed flag, bound in that order, into Visible or
 * Collapsed for a call-well privacy element. The decision itself comes from the
 * GetPbxCallWellPrivacy extension on the call.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Utility;
using DrameNix.Common.Converters;

namespace C9CallTypes.Pbx.Wpf.Converters
{
    /// <summary>
    /// xaml reference
    /// xmlns:converters="clr-namespace:C9CallTypes.Pbx.Wpf.Converters;#C9CallTypes.Pbx.Wpf"
    /// Method uses extension method on privacies.
    /// </summary>
    class C2CPrivacyVisibilityCallWellConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // An unset binding, or a state or flag of the wrong type, hides the element instead of
            // letting a cast below throw; the call slot is not type-checked here.
            if (values.Any(v => v == DependencyProperty.UnsetValue)
                || values[1] is not CallUiStates
                || values[2] is not bool)
                return Visibility.Collapsed;

            var call = values[0] as ICallModel;
            var state = (CallUiStates)values[1];
            var privacyAllowed = (bool)values[2];

            return call.GetPbxCallWellPrivacy(privacyAllowed)
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Bindings using this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
