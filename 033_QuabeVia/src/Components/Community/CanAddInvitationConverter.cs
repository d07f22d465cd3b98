/*
 * Decides whether an invitation can be added, for a WPF multi-binding. Checks run in order: the
 * optional seventh pause flag, then the reconnect flag, then a rule that only RingDown allows a
 * second invitation. Only after all three does it ask the connection count controller for a
 * status, comparing it with Success.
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
    public class CanAddInvitationConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return string.Empty;
            }

            var type = (CallType)values[0];
            var results = (Dictionary<CallType, CompositeResultStatus>)values[1];

            bool invitationPaused = (bool)values[2];

            int invitationCount = (int)values[3];
            bool isPbxInvitation = (bool)values[4];

            var connectionCountController = (IConnectionCountController)values[5];

            // With seven values, a false seventh flag means paused and returns false before
            // anything else is checked.
            if (values.Length == 7 && !(bool)values[6])
            {
                return false; // paused
            }

            if (invitationPaused)
            {
                return false; // reconnecting
            }

            // A count of exactly 1 means one invitation is already held. For example, count 1 with
            // a type other than RingDown returns false, while RingDown with count 1 falls through
            // to the controller. Counts of 0 or 2 pass this check.
            bool isSecondInvite = invitationCount == 1;
            bool canAddSecondInvite = type == CallType.RingDown;

            if (!canAddSecondInvite && isSecondInvite)
            {
                return false;
            }

            // PBX invitations skip the maximum-connections check.
            return connectionCountController.GetStatus(type, checkMaxConnections: !isPbxInvitation) == ResultStatus.Success;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
