/*
 * Builds the tooltip text for the add-invitation control, mirroring the checks of the
 * add-invitation converter but returning a message instead of a bool. Reconnecting is tested here
 * before the optional pause flag, the reverse of that converter's order. So reconnecting true with
 * a false eighth flag yields the reconnect message. When every check passes, the text comes from
 * the connection count controller.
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
    public class CanAddInvitationToToolTipConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Any(v => v == DependencyProperty.UnsetValue))
            {
                // Returns null, not an empty string, while any binding is unresolved, so no
                // tooltip text is produced.
                return null;
            }

            var type = (CallType)values[0];
            var results = (Dictionary<CallType, CompositeResultStatus>)values[1];
            var failureToolTips = (Dictionary<ResultStatus, string>)values[2];
            bool reconnecting = (bool)values[3];
            int invitationCount = (int)values[4];
            bool isPbxInvitation = (bool)values[5];
            var connectionCountController = (IConnectionCountController)values[6];

            if (reconnecting)
            {
                return "Reconnecting to server, please try again later";
            }

            // The tooltip dictionary must hold a Paused entry, because indexing a missing key
            // throws KeyNotFoundException.
            if (values.Length == 8 && !(bool)values[7])
            {
                return failureToolTips[ResultStatus.Paused];
            }

            // This is the same rule as the add-invitation converter: a count of exactly 1 blocks
            // every call type except RingDown.
            bool isSecondInvite = invitationCount == 1;
            bool canAddSecondInvite = type == CallType.RingDown;

            if (!canAddSecondInvite && isSecondInvite)
            {
                return "You do not have permissions to accept a new invitation.\nPlease contact your administrator";
            }

            // The PBX flag turns off the maximum-connections check, as it does in the bool
            // converters.
            return connectionCountController.GetStatusMessage(type, checkMaxConnections: !isPbxInvitation);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
