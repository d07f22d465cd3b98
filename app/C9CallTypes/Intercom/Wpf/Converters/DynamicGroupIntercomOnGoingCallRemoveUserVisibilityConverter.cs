/*
 * Decides whether the remove-user control on an ongoing dynamic group intercom row is visible,
 * from a multi-binding of the row's user name, its connection status and the user info cache
 * service, in that order. The control is hidden for the signed-in user's own row, compared
 * case-insensitively, and for members that are neither connected nor connecting. Hidden keeps the
 * control's layout space, unlike the Collapsed returned while any bound value is still unset. Only
 * the forward direction is supported.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using C9CallTypes.Intercom.Contracts;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Converters;

namespace C9CallTypes.Intercom.Wpf.Converters
{
    [ExcludeFromCodeCoverage]
    public class DynamicGroupIntercomOnGoingCallRemoveUserVisibilityConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(v => v == DependencyProperty.UnsetValue))
                return Visibility.Collapsed;

            var userName                   = (string) values[0];
            var connectionStatus           = (DynamicIntercomConnectionStatus) values[1];
            var userInfoCacheServiceHolder = (IUserInfoCacheService) values[2];
            
            return string.Equals(userName, userInfoCacheServiceHolder.Value.UserName, StringComparison.InvariantCultureIgnoreCase) || 
                   (connectionStatus != DynamicIntercomConnectionStatus.Connected && 
                    connectionStatus != DynamicIntercomConnectionStatus.Connecting) 
                    ? Visibility.Hidden 
                    : Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
