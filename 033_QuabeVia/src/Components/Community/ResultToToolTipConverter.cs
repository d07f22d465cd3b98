/*
 * Produces the tooltip text for adding a connection. It returns the Paused message from the
 * supplied dictionary when the optional sixth flag is false. Otherwise it returns the connection
 * count controller's status message for the call type.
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
    public class ResultToToolTipConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Any(v => v == DependencyProperty.UnsetValue))
            {
                // Returns an empty string while any binding is still unset.
                return string.Empty;
            }

            var type = (CallType)values[0];
            var results = (Dictionary<CallType, CompositeResultStatus>)values[1];
            var failureToolTips = (Dictionary<ResultStatus, string>)values[2];
            bool isPbxInvitation = (bool)values[3];
            var connectionCountController = (IConnectionCountController)values[4];

            if (values.Length == 6 && !(bool)values[5])
            {
                // The dictionary must contain a Paused key, or the indexer throws.
                return failureToolTips[ResultStatus.Paused];
            }

            // PBX invitations are checked without the maximum-connections limit.
            return connectionCountController.GetStatusMessage(type, checkMaxConnections: !isPbxInvitation);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
