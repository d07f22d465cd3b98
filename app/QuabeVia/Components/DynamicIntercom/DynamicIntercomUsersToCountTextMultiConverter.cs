/*
 * Multi-binding converter that builds the "Users (n/max)" label. It shows the list count plus one
 * against a limit of 50, or 2 when any user is a SIP dynamic user.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using DrameNix.Common.Converters;
using DrameNix.Common.DynamicIntercom;
using C9CallTypes.Intercom.Contracts.Services.UserService;

namespace QuabeVia.Components.DynamicIntercom
{
    public class DynamicIntercomUsersToCountTextMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            int max = 50;
            var users = values[0] as IList<IDynamicIntercomUser>;
            if (users != null)
            {
                if (users.Any(u => u.IsSipDynamicUser))
                {
                    // One SIP dynamic user lowers the limit for the whole list. For example, one
                    // such user gives "Users (2/2)".
                    max = 2;
                }
            
                // For example, 3 users with none SIP dynamic gives "Users (4/50)".
                return $"Users ({users.Count + 1}/{max})";
            }
            // A missing value, or one that is not a user list, gives "Users (1/50)".
            return $"Users (1/{max})";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
