/*
 * Decides whether a speed-dial privacy element is shown. It passes the bound call model and H323
 * flag to PbxPrivacyExtension.GetPbxSpeedDialPrivacy, and returns Visible on true and Collapsed
 * otherwise.
 */
using DalbeDex.Common;
using DrameNix.Common.Converters;
using DrameNix.Common.Pbx.Models;
using Prism.Unity;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace QuabeVia.Converter
{
    class C2CPrivacyVisibilityConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {

            // Any unset source, a second value that is not CallUiStates, or a third that is not
            // bool collapses the element before the check runs.
            if (values.Any(v => v == DependencyProperty.UnsetValue) || 
                !(values[1] is CallUiStates) ||
                !(values[2] is bool)) return Visibility.Collapsed;

            // The as-cast yields null for a first value of another type, and that null is passed
            // on as is.
            var callModel = values[0] as DalbeDex.Common.Components.CallManager.ICallModel;
            CallUiStates states = (CallUiStates)values[1];
            bool showH323PrivacySettings = (bool)values[2];

            if (PbxPrivacyExtension.GetPbxSpeedDialPrivacy(callModel, showH323PrivacySettings))
                return Visibility.Visible;

            return Visibility.Collapsed;
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
