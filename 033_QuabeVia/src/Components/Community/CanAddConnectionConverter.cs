/*
 * Decides whether a connection of a given call type can be added, for a WPF multi-binding. It
 * reads the call type, a PBX flag, the connection count controller and an optional pause flag,
 * then turns the controller's status into a bool.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using MineTra.Contracts;

using DrameNix.Common.Converters;

using DrameNix.Common.Components.ConnectionAmountControl;

namespace QuabeVia.Components.Community
{
    public class CanAddConnectionConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Until every binding has resolved, the converter returns an empty string rather than
            // a bool.
            if (values == null || values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return string.Empty;
            }

            var type = (CallType)values[0];
            var results = (Dictionary<CallType, CompositeResultStatus>)values[1];
            bool isPbxInvitation = (bool)values[2];
            var connectionCountController = (IConnectionCountController)values[3];

            // The fifth value is optional; a false there forces false before the controller is
            // asked.
            if (values.Length == 5 && !(bool)values[4])
            {
                return false; // paused
            }

            // PBX invitations skip the maximum-connections check. Any status other than Success
            // yields false.
            return connectionCountController.GetStatus(type, checkMaxConnections: !isPbxInvitation) == ResultStatus.Success;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
