/*
 * Multi-value converters for WPF bindings decide whether a connection or invitation may be added,
 * and which tooltip explains the outcome; the code-behind here only loads the MyConnections
 * markup. Each converter reads binding values by position: the call type, a dictionary from call
 * type to result status, and, depending on the converter, a status-to-tooltip dictionary, an
 * on-another-call flag and a user type. An optional last boolean is read only when the array has
 * exactly one more element, and when it is false it forces a denied outcome.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Converters;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace QuabeVia.Components.Community
{
    public class CanAddConnectionConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any binding that is not yet resolved yields an empty string instead of a boolean.
            if (values == null || values.Any(v => v == DependencyProperty.UnsetValue))
                return string.Empty;

            var type = (CallType)values[0];
            var results = (Dictionary<CallType, ResultStatus>)values[1];

            // The optional flag is read only when a third value is present, and false denies
            // adding whatever the stored result is.
            if (values.Length == 3 && (bool)values[2] == false)
            {
                return false;
            }

            // A call type missing from the dictionary counts as not allowed, and so does any
            // status other than Ok.
            if (results.TryGetValue(type, out ResultStatus result))
            {
                return result == ResultStatus.Ok;
            }

            return false;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    public class ResultToToolTipConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {

            if (values == null || values.Any(v => v == DependencyProperty.UnsetValue))
                return string.Empty;

            var type = (CallType)values[0];
            var results = (Dictionary<CallType, ResultStatus>)values[1];
            var tooltipResults = (Dictionary<ResultStatus, string>)values[2];

            // When the fourth value is false, the PermissionDenied tooltip is fetched by indexer,
            // so the dictionary must hold that key or a KeyNotFoundException is thrown.
            if (values.Length == 4 && (bool)values[3] == false)
            {
                return tooltipResults[ResultStatus.PermissionDenied];
            }

            // Returns null when the call type has no recorded status or that status has no tooltip
            // text.
            if (results.TryGetValue(type, out ResultStatus result))
            {
                if (tooltipResults.TryGetValue(result, out string value))
                {
                    return value;
                }
            }

            return null;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    public class CanAddInvitationConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Any(v => v == DependencyProperty.UnsetValue))
                return string.Empty;

            var type = (CallType)values[0];
            var results = (Dictionary<CallType, ResultStatus>)values[1];
            var applicationIsOnAnotherCall = (bool)values[2];
            var userType = (int)values[3];

            if (values.Length == 5 && (bool)values[4] == false)
            {
                return false;
            }

            // Being on another call blocks adding outright, and a user type of 1 blocks every call
            // type except Inbound, so an Outbound call with user type 1 gives false even when its
            // status is Ok.
            if (applicationIsOnAnotherCall || (type != CallType.Inbound && userType == 1))
            {
                return false;
            }

            if (results.TryGetValue(type, out var result))
            {
                return result == ResultStatus.Ok;
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    public class CanAddInvitationToToolTipConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Any(v => v == DependencyProperty.UnsetValue))
                return null;

            var type = (CallType)values[0];
            var results = (Dictionary<CallType, ResultStatus>)values[1];
            var tooltipResults = (Dictionary<ResultStatus, string>)values[2];
            var applicationIsOnAnotherCall = (bool)values[3];
            var userType = (int)values[4];

            // This check comes before the permission flag, so this message wins when both apply.
            if (applicationIsOnAnotherCall) return "Reconnecting to server, please try later";

            if (values.Length == 6 && (bool)values[5] == false)
            {
                return tooltipResults[ResultStatus.PermissionDenied];
            }

            // Outside these three cases no tooltip is shown.
            if (type != CallType.Inbound && userType == 1)
            {
                return "Please contact your administrator \nas you do not have permissions to accept a new invitation.";
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
    [ExcludeFromCodeCoverage]
    public partial class MyConnections
    {
        public MyConnections()
        {
            InitializeComponent();
        }
    }
}
